using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using ProcessorLib;

namespace Tests
{
    /// <summary>
    /// Small documents of a real model, written through the program's own save.
    /// </summary>
    internal static class TestDocs
    {
        public const string Model = "MRX 720";

        /// <summary>
        /// Two profiles, three speakers each measured at two positions, a target customisation per
        /// profile (80 Hz crossovers) and the report info; saved to path and returned.
        /// </summary>
        public static unsafe string Write(string path)
        {
            Processor proc = Processor.Lookup(Model);
            EqCaps caps = proc.getCaps();
            List<Profile> profiles = caps.profiles.Take(2).ToList();
            List<Speaker> speakers = caps.speakers.Where(s => !s.IsSub).Take(3).ToList();

            ArcDoc.Measurements m = new ArcDoc.Measurements();
            Dictionary<Profile, TargetCustomizationInfo> custs = new Dictionary<Profile, TargetCustomizationInfo>();
            foreach (Profile p in profiles)
            {
                TargetCustomizationInfo tci = new TargetCustomizationInfo();
                tci.Name = p.Name;
                tci.MaxEqFs = 500;
                foreach (Speaker s in speakers)
                {
                    for (uint pos = 0; pos < 2; pos++)
                        m.Add(Info(proc, p, s, pos), Curve(70 + speakers.IndexOf(s) + pos));
                    tci.set_Crossover(s.Combination, 80);
                    tci.set_IsFullRange(s.Combination, false);
                    tci[s.Combination] = new SpkrInfo(0.707, SpkrInfo.ORDER.AUTO);
                }
                custs.Add(p, tci);
            }
            ArcDoc.TargetInfo t = new ArcDoc.TargetInfo();
            t.TargetCustomizations = custs;
            ArcDoc.PrintInfoFromUser info = new ArcDoc.PrintInfoFromUser();
            info.SystemOwner = "Jane Owner";
            info.Notes = "Den, two seats";

            ArcDoc.File file = ArcDoc.File.Create(proc, proc.Name, proc.Model, m, t, null, info);
            new Controller.ArcController(new ArcDocument(file, null), null).SaveAs(path);
            return path;
        }

        /// <summary>
        /// The model's own measurement info for a profile, speaker and position, read from the
        /// attributes the model writes for them.
        /// </summary>
        internal static MeasurementInfo Info(Processor proc, Profile p, Speaker s, uint pos)
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb))
            {
                w.WriteStartElement("Original");
                w.WriteAttributeString("Pos", pos.ToString());
                proc.WriteXmlProfile(w, p);
                proc.WriteXmlSpeaker(w, s);
                w.WriteEndElement();
            }
            using (XmlReader r = XmlReader.Create(new StringReader(sb.ToString())))
            {
                r.MoveToContent();
                return proc.ReadXmlMeasurementInfo(r);
            }
        }

        /// <summary>
        /// 20 Hz to 20 kHz, third octaves, level dB with a gentle ripple.
        /// </summary>
        static unsafe CCurve* Curve(double level)
        {
            double[] f = new double[31];
            double[] mag = new double[31];
            for (int i = 0; i < f.Length; i++)
            {
                f[i] = 20 * System.Math.Pow(2, i / 3.0);
                mag[i] = level + 3 * System.Math.Sin(i * 0.7);
            }
            return CCurve.Create(f, mag);
        }
    }
}
