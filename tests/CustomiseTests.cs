/*
 * Tests target customisation of a document opened by the controller: through the customisation
 * dialog, answered by a handler registered before the call, through the automatic path that reads
 * measured roll-offs, and through AutoCrossover directly. Each check reads back the crossover and
 * full-range settings and, where it matters, samples the regenerated target curve. Measured curves
 * are synthetic flat responses with a 10 dB step outside a pass band, so the roll-off frequencies
 * fall on known grid points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ProcessorLib;
using Xunit;
using static Tests.TestKit;

namespace Tests
{
    /// <summary>Customising a document's targets: the dialog, the automatic values, AutoCrossover.</summary>
    [Collection("WinForms")]
    public class CustomiseTests
    {
        static Controller.ArcController OpenDoc()
        {
            // The document is written to a unique temp file and deleted in finally, so the
            // returned controller must not need the file once Open returns.
            string path = Path.Combine(Path.GetTempPath(), "customise-" + Guid.NewGuid() + ".xml");
            try
            {
                TestDocs.Write(path);
                return Controller.ArcController.Open(path, null);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 1/24 octave from 20 Hz to 20 kHz at level, down by 10 dB below lowHz and above highHz.
        /// </summary>
        static unsafe MeasurementCurve Curve(double level, double lowHz, double highHz)
        {
            // 240 points at 24 per octave from 20 Hz; the last is 20 · 2^(239/24) ≈ 19.9 kHz.
            double[] f = Enumerable.Range(0, 240).Select(i => 20 * Math.Pow(2, i / 24.0)).ToArray();
            // The step falls between grid points, so the first full-level point is the first grid
            // frequency at or above lowHz; for 97 Hz that is 20 · 2^(55/24) ≈ 97.9 Hz.
            return new MeasurementCurve(CCurve.Create(f, f.Select(x => x < lowHz || x > highHz ? level - 10 : level).ToArray()));
        }

        static unsafe double TargetAt(ArcDocument doc, Profile p, Speaker s, double f)
        {
            return CCurve.MagnitudeAt(doc.GetTargetCurve(p, s).GetCurve(), f);
        }

        static unsafe double Peak(MeasurementCurve curve)
        {
            // Scans every magnitude and returns the largest, so a peak anywhere in the band shows.
            CCurve* c = curve.GetCurve();
            int peak = 0;
            for (int i = 0; i < c->mags.count; i++)
                if (c->mags.data[i] > c->mags.data[peak])
                    peak = i;
            return c->mags.data[peak];
        }

        [Fact]
        public void DialogCustomisationRegeneratesTargets()
        {
            Controller.ArcController c = OpenDoc();
            ArcDocument doc = c.Document;
            var before = doc.Targets.TargetCurves;
            // Registered before CustomizeTargets so the handler can answer the modal dialog once
            // it opens.
            WhenDialogShows("MrxX20TargetCustomizationPrompt", f =>
            {
                Pick((ComboBox)Find(f, "pf1CenterCrossover"), "120 Hz");
                ((Button)Find(f, "okBtn")).PerformClick();
            });
            // false takes the dialog path; the automatic test passes true and registers no dialog
            // handler.
            Assert.True(c.CustomizeTargets(null, false));
            // The document's two profiles and the two the model has besides them.
            Assert.Equal(4, doc.Targets.Base.TargetCustomizations.Count);
            // The 120 Hz picked in the dialog is stored as 120 for the center combination of
            // Config1.
            Assert.Equal(120u, doc.Targets.Base.TargetCustomizations[BasicProfile.Config1].get_Crossover(BasicSpeakerCombination.Center));
            // Customising must replace the target-curve collection, not edit it in place.
            Assert.NotSame(before, doc.Targets.TargetCurves);
            // A 2nd-order high-pass at the crossover: 3 dB down there.
            Assert.InRange(TargetAt(doc, BasicProfile.Config1, BasicSpeaker.Center, 120) - c.GetRefLevel(BasicProfile.Config1), -3.5, -2.5);
        }

        [Fact]
        public void ClosingTheDialogValidatesNoHiddenSubControl()
        {
            Controller.ArcController c = OpenDoc();
            Exception error = null;
            WhenDialogShows("MrxX20TargetCustomizationPrompt", f =>
            {
                // What Mono's WM_CLOSE does before the dialog closes; the document's profiles have no sub.
                try { f.ValidateChildren(); } catch (Exception ex) { error = ex; }
                ((Button)Find(f, "okBtn")).PerformClick();
            });
            Assert.True(c.CustomizeTargets(null, false));
            // Validating the dialog's children with no sub in the profiles must not throw.
            Assert.Null(error);
        }

        [Fact]
        public void AutomaticCustomisationTakesTheMeasuredRollOff()
        {
            Controller.ArcController c = OpenDoc();
            ArcDocument doc = c.Document;
            double level = c.GetRefLevel(BasicProfile.Config1);
            // Level drops 10 dB below 97 Hz, so the measured roll-off is about 97.9 Hz and the
            // crossover expected is 100.
            doc.GetMeasuredCurves(BasicProfile.Config1)[BasicSpeaker.Center] = Curve(level, 97, 20000);
            Assert.True(c.CustomizeTargets(null, true));
            TargetCustomizationInfo tci = doc.Targets.Base.TargetCustomizations[BasicProfile.Config1];
            Assert.Equal(100u, tci.get_Crossover(BasicSpeakerCombination.Center));
            Assert.False(tci.get_IsFullRange(BasicSpeakerCombination.Center));
            // The model's default speaker Q (30) is the low-pass's: the high-pass does not peak.
            Assert.InRange(Peak(doc.GetTargetCurve(BasicProfile.Config1, BasicSpeaker.Center)) - level, -0.5, 0.5);
        }

        [Fact]
        public void AutoDetectPicksTheValidCrossoverNearestTheRollOff()
        {
            Profile p = BasicProfile.Config1;
            var m = new Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>>
            {
                { p, new Dictionary<Speaker, MeasurementCurve>
                    {
                        { BasicSpeaker.Center, Curve(75, 72, 20000) },
                        { BasicSpeaker.FrontLeft, Curve(75, 28, 20000) },
                        { BasicSpeaker.FrontRight, Curve(75, 31, 20000) },
                        { BasicSpeaker.Subwoofer, Curve(75, 10, 115) },
                        { BasicSpeaker.SurroundLeft, Curve(75, 72, 20000) },
                    } },
            };
            AutoCrossover ac = new AutoCrossover(m, Processor.Lookup(TestDocs.Model).getCaps());
            TargetCustomizationInfo tci = new TargetCustomizationInfo();
            // Surrounds switched off beforehand must stay off even though a surround is measured.
            tci.set_Crossover(BasicSpeakerCombination.Surrounds, TargetCustomizationInfo.SPKR_OFF_CROSSOVER);
            List<uint> valid = new List<uint> { 40, 50, 60, 70, 80, 90, 100, 110, 120 };
            // Center's roll-off is about 73.4 Hz, nearer 70 than 80; the fronts' are about 28.3
            // and 31.7 Hz, both under 40, and 31.7 is nearest 30 in the extended list; the sub's
            // highest full-level point is about 113.1 Hz, nearest 110.
            Assert.True(ac.autoDetect(null, p, valid, new List<uint> { 15, 20, 25, 30, 35 }, tci, 75));
            Assert.Equal(70u, tci.get_Crossover(BasicSpeakerCombination.Center));
            Assert.False(tci.get_IsFullRange(BasicSpeakerCombination.Center));
            // Below every valid crossover: full range, at the higher roll-off of the pair.
            Assert.True(tci.get_IsFullRange(BasicSpeakerCombination.Fronts));
            Assert.Equal(30u, tci.get_Crossover(BasicSpeakerCombination.Fronts));
            // A sub's crossover is its upper roll-off.
            Assert.Equal(110u, tci.get_Crossover(BasicSpeakerCombination.Subwoofer));
            Assert.Equal(TargetCustomizationInfo.SPKR_OFF_CROSSOVER, tci.get_Crossover(BasicSpeakerCombination.Surrounds));
            // Without an extended list the lowest valid crossover.
            Assert.True(ac.autoDetect(null, p, valid, null, tci, 75));
            Assert.Equal(40u, tci.get_Crossover(BasicSpeakerCombination.Fronts));
            // Config2 has no entry in the measurements, and autoDetect must then return false.
            Assert.False(ac.autoDetect(null, BasicProfile.Config2, valid, null, tci, 75));
        }
    }
}
