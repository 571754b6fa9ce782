using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using ARC2;
using ArcDoc;
using ProcessorLib;
using Xunit;

namespace Tests
{
    /// <summary>The document: save and open, combining and balancing, targets, correction.</summary>
    public unsafe class DocumentTests
    {
        static readonly Processor proc = Processor.Lookup("MRX 710");
        static readonly EqCaps caps = proc.getCaps();
        static readonly Profile p = caps.profiles[0];
        static readonly Speaker front = caps.speakers.First(s => !s.IsSub);
        static readonly Speaker center = caps.speakers.First(s => !s.IsSub && s.Combination != front.Combination);
        static readonly Speaker sub = caps.speakers.First(s => s.IsSub);
        static readonly Frequency fs = caps.sampleFs.First(f => f.Hertz == 48000);

        /// <summary>A measurement of s at position pos, made by the model's own reader.</summary>
        static MeasurementInfo Info(Speaker s, uint pos)
        {
            return TestDocs.Info(proc, p, s, pos);
        }

        /// <summary>A curve on 20 Hz .. 20 kHz, six points to the octave (20, 40, 80, 160 ... are points).</summary>
        static CCurve* Curve(Func<double, double> m)
        {
            double[] f = Enumerable.Range(0, 60).Select(k => 20.0 * Math.Pow(2.0, k / 6.0)).ToArray();
            return CCurve.Create(f, f.Select(m).ToArray());
        }

        static double At(MeasurementCurve c, double f)
        {
            return CCurve.MagnitudeAt(c.GetCurve(), f);
        }

        static void Near(double expected, double actual, double tolerance = 0.01)
        {
            Assert.InRange(actual, expected - tolerance, expected + tolerance);
        }

        /// <summary>
        /// Front: full range, 80 and 74 dB in the two positions, rising 2 dB an octave above 2 kHz; center: crossed
        /// over at 80 Hz, 77 dB; sub: 85 dB, its own 2nd-order high-pass at 20 Hz. Room gain 3 dB,
        /// EQ up to 500 Hz; an EQ of gain 2 and one peaking biquad (+6 dB at 640 Hz, Q 1) on the front.
        /// </summary>
        static ArcDoc.File MakeFile()
        {
            Measurements ms = new Measurements();
            ms.Add(Info(front, 0), Curve(f => 80 + Math.Max(0, 2 * Math.Log(f / 2000, 2))));
            ms.Add(Info(front, 1), Curve(f => 74 + Math.Max(0, 2 * Math.Log(f / 2000, 2))));
            ms.Add(Info(center, 0), Curve(f => 77));
            ms.Add(Info(center, 1), Curve(f => 77));
            ms.Add(Info(sub, 0), Curve(f => 85));
            ms.Add(Info(sub, 1), Curve(f => 85));
            XmlReader r = XmlReader.Create(new StringReader("<Context BackAmpSelection=\"2\"/>"));
            r.MoveToContent();
            ms.Context = proc.ReadXmlMeasurementContext(r);

            TargetCustomizationInfo tci = new TargetCustomizationInfo();
            tci.Name = "Movies";
            tci.RoomGain = 3;
            tci.MaxEqFs = 500;
            foreach (SpeakerCombination c in caps.combinations)
            {
                tci.set_Crossover(c, 80);
                if (c.IsSub)
                {
                    SubInfo si = new SubInfo();
                    si.Order = SubInfo.ORDER.O_2ND;
                    si.HpFreq = 20;
                    si.MinSubEqFreq = 25;
                    tci.set_SubInfo(c, si);
                }
                else
                {
                    tci.set_IsFullRange(c, c == front.Combination);
                    tci[c] = new SpkrInfo(0.7071, SpkrInfo.ORDER.O_2ND);
                }
            }
            TargetInfo t = new TargetInfo();
            t.TargetCustomizations = new Dictionary<Profile, TargetCustomizationInfo> { { p, tci } };

            double A = Math.Pow(10, 6.0 / 40), w0 = 2 * Math.PI * 640 / 48000, alpha = Math.Sin(w0) / 2;
            double a0 = 1 + alpha / A;
            EqSolution eq = new EqSolution();
            eq.AddGain(p, front, fs, 2.0, 1);
            eq.SetBiq(p, front, fs, 0, new Biquad((1 + alpha * A) / a0, -2 * Math.Cos(w0) / a0, (1 - alpha * A) / a0,
                -2 * Math.Cos(w0) / a0, (1 - alpha / A) / a0));

            PrintInfoFromUser info = new PrintInfoFromUser();
            info.SystemOwner = "Owner";
            return ArcDoc.File.Create(proc, proc.Name, proc.Model, ms, t, eq, info);
        }

        static string Save(ArcDocument doc)
        {
            ArcDoc.File f = ArcDoc.File.Create(doc.Proc, doc.Name, doc.ProductName, doc.Measurements.Base,
                doc.Targets.Base, doc.EqResults, doc.PrintInfo);
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true }))
            {
                w.WriteStartElement("ArcDocument");
                f.WriteXml(w);
                w.WriteEndElement();
            }
            return sb.ToString();
        }

        static ArcDocument Open(string xml)
        {
            XmlReader r = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { IgnoreWhitespace = true });
            r.MoveToContent();
            ArcDoc.File f = new ArcDoc.File();
            f.ReadXml(r);
            return new ArcDocument(f, null);
        }

        [Fact]
        public void SaveOpenSaveGivesTheSameFileAndDocument()
        {
            ArcDocument doc = new ArcDocument(MakeFile(), null);
            string xml = Save(doc);
            ArcDocument opened = Open(xml);
            Assert.Equal(xml, Save(opened));

            Assert.True(opened.HasValidEqResults());
            Assert.Equal(6, opened.Measurements.Base.GetOriginalSpeakerMeasurements().Count);
            Assert.Equal(doc.Measurements[p, center], opened.Measurements[p, center]);
            Assert.Equal(doc.Measurements.get_RefLevel(p), opened.Measurements.get_RefLevel(p));
            Assert.Equal(doc.Measurements.get_RefLevelOffset(p), opened.Measurements.get_RefLevelOffset(p));
            Near(At(doc.GetTargetCurve(p, sub), 50), At(opened.GetTargetCurve(p, sub), 50), 1e-3);
            Near(At(doc.GetMeasuredCurve(p, front), 50), At(opened.GetMeasuredCurve(p, front), 50), 1e-3);
            Assert.Equal(80u, opened.Targets.Base.TargetCustomizations[p].get_Crossover(center.Combination));
            ChanEq eq = opened.EqResults.Data[p][front].Values.Single();
            Assert.Equal(2.0, eq.gain);
            Assert.Equal(doc.EqResults.GetBiq(p, front, fs, 0).A1, eq[0].A1);
            Assert.NotNull(opened.Measurements.Base.Context);
            Assert.Equal("Owner", opened.PrintInfo.SystemOwner);
            Near(0, (doc.Measurements.Base.MeasurementDate - opened.Measurements.Base.MeasurementDate).TotalSeconds, 1);
        }

        [Fact]
        public void PositionsArePowerAveragedAndSpeakersBalancedToTheReferenceLevel()
        {
            ArcDocument doc = new ArcDocument(MakeFile(), null);
            MeasResults m = doc.Measurements;
            // 80 and 74 dB average to 10 log10((10^8 + 10^7.4) / 2) = 77.97 dB; the reference is the
            // mean of the non-sub speakers' levels.
            double frontLevel = 10 * Math.Log10((1e8 + Math.Pow(10, 7.4)) / 2);
            double refLevel = (frontLevel + 77) / 2;
            Near(refLevel, m.get_RefLevel(p));
            Near(refLevel - 75, m.get_RefLevelOffset(p));
            Near(refLevel - 77, m[p, center]);
            Near(refLevel - 85, m[p, sub]);
            // Balanced: every speaker at the reference level in its band; the shape is kept.
            Near(refLevel, At(doc.GetMeasuredCurve(p, center), 1000));
            Near(refLevel, At(doc.GetMeasuredCurve(p, sub), 60));
            Near(refLevel, At(doc.GetMeasuredCurve(p, front), 1000));
            Near(2.0, At(doc.GetMeasuredCurve(p, front), 5120) - At(doc.GetMeasuredCurve(p, front), 2560));
            // The positions themselves are not changed.
            Near(80, At(m.GetIndividualMeasurements(p, front)[0], 1000));

            // Levels already in the document are kept, not recalculated.
            ArcDoc.File f = MakeFile();
            f.measurements[p, center] = 5;
            ArcDocument kept = new ArcDocument(f, null);
            Near(82, At(kept.GetMeasuredCurve(p, center), 1000));
        }

        [Fact]
        public void TargetsOfAFullRangeACrossedOverSpeakerAndASub()
        {
            ArcDocument doc = new ArcDocument(MakeFile(), null);
            double refLevel = doc.Measurements.get_RefLevel(p);

            // Full range: the reference level plus the room gain shelf, 3 / (1 + (f / 100)^2), up
            // to MaxEqFs; above it the target is the measurement.
            Near(1.83, At(doc.GetTargetCurve(p, front), 80) - refLevel);
            Near(0.84, At(doc.GetTargetCurve(p, front), 160) - refLevel);
            Near(At(doc.GetMeasuredCurve(p, front), 2560), At(doc.GetTargetCurve(p, front), 2560), 1e-9);
            Near(At(doc.GetMeasuredCurve(p, front), 50), At(doc.GetMeasuredCurvePostBm(p, front), 50), 1e-9);

            // Crossed over at 80 Hz (2nd order, Q 0.7071): -3 dB at the crossover, no room gain; the
            // post-bass-manager curve has the same high-pass; an octave below, no EQ.
            Near(-3.01, At(doc.GetTargetCurve(p, center), 80) - refLevel);
            Near(-0.26, At(doc.GetTargetCurve(p, center), 160) - refLevel);
            Near(-3.01, At(doc.GetMeasuredCurvePostBm(p, center), 80) - refLevel);
            Near(At(doc.GetMeasuredCurvePostBm(p, center), 20), At(doc.GetTargetCurve(p, center), 20), 1e-9);

            // Sub: Linkwitz-Riley low-pass at 80 Hz (-6.02 dB), its own high-pass at 20 Hz
            // (-0.02 dB at 80 Hz), room gain 3 / (1 + 0.64); below MinSubEqFreq, no EQ.
            Near(-6.02 - 0.02 + 1.83, At(doc.GetTargetCurve(p, sub), 80) - refLevel);
            Near(-6.02 - 0.02, At(doc.GetMeasuredCurvePostBm(p, sub), 80) - refLevel);
            Near(At(doc.GetMeasuredCurvePostBm(p, sub), 20), At(doc.GetTargetCurve(p, sub), 20), 1e-9);

            // A combination switched off gets no target.
            ArcDoc.File f = MakeFile();
            f.targets.TargetCustomizations[p].set_Crossover(center.Combination, TargetCustomizationInfo.SPKR_OFF_CROSSOVER);
            Assert.Null(new ArcDocument(f, null).GetTargetCurve(p, center));
        }

        [Fact]
        public void CorrectionIsTheResponseOfTheGainAndBiquads()
        {
            ArcDocument doc = new ArcDocument(MakeFile(), null);
            MeasurementCurve c = doc.GetCorrectionCurve(p, front);
            // gain 2 is +6.02 dB; the peaking biquad adds 6 dB at 640 Hz and next to nothing far
            // from it.
            Near(12.02, At(c, 640));
            Near(6.02, At(c, 20), 0.05);
            Near(6.02, At(c, 18000), 0.05);
            Near(At(doc.GetMeasuredCurvePostBm(p, front), 640) + 12.02, At(doc.GetCorrectedCurve(p, front), 640));
            Assert.Same(c, doc.GetAllCorrectionCurves(p, front).Values.Single());
            Assert.Null(doc.GetCorrectionCurve(p, center));
        }

        [Fact]
        public void ACurveWithMorePointsThanItsCountDoesNotOpen()
        {
            string xml = Save(new ArcDocument(MakeFile(), null));
            int i = xml.IndexOf("Count=\"60\"");
            Assert.Throws<XmlException>(() => Open(xml.Substring(0, i) + "Count=\"59\"" + xml.Substring(i + 10)));
        }
    }
}
