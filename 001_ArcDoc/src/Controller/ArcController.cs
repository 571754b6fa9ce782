using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml;

using CGraph;
using ProcessorLib;

namespace Controller
{
    /// <summary>
    /// Holds the open document (and the file it came from) and answers the windows and the report:
    /// its profiles and speakers, their curves for the graph, levels and names.
    /// </summary>
    public class ArcController
    {
        private ArcDocument doc;
        private string fileName;

        public ArcController(ArcDocument doc, string fileName)
        {
            this.doc = doc;
            this.fileName = fileName;
        }

        public ArcDocument Document
        {
            get { return doc; }
        }

        /// <summary>
        /// Path of the file the document was opened from or last saved to; null for a new one.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// Reads an ArcDocument file and rebuilds the document from it; throws when the file can't
        /// be read.
        /// </summary>
        public static ArcController Open(string path, IWin32Window parent)
        {
            ArcDoc.File file = new ArcDoc.File();
            // The section readers step from element to element, so whitespace between them is
            // skipped.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            using (XmlReader reader = XmlReader.Create(path, settings))
            {
                reader.MoveToContent();
                file.ReadXml(reader);
            }
            return new ArcController(new ArcDocument(file, parent), path);
        }

        /// <summary>
        /// New measurements from proc become the document's, combined and balanced.
        /// </summary>
        public void AcceptMeasurements(MeasResults results, Processor proc, IWin32Window parent)
        {
            doc.Proc = proc;
            doc.AcceptNewMeasurements(results, proc.Model, proc.Name);
            results.CombineAndBalance(parent, proc);
        }

        public void SaveAs(string path)
        {
            ArcDoc.File file = ArcDoc.File.Create(doc.Proc, doc.Name, doc.ProductName, doc.Measurements.Base,
                doc.Targets.Base, doc.EqResults, doc.PrintInfo);
            using (XmlWriter writer = XmlWriter.Create(path))
            {
                writer.WriteStartElement("ArcDocument");
                file.WriteXml(writer);
                writer.WriteEndElement();
            }
            fileName = path;
        }

        /// <summary>
        /// Customises the targets with the model's dialog (its automatic values when auto) for the
        /// speaker combinations measured per profile; a profile of the model with none measured
        /// takes the first one's, and its reference level. On OK the customisations become the
        /// document's and its targets are regenerated; returns whether they were.
        /// </summary>
        public bool CustomizeTargets(IWin32Window owner, bool auto)
        {
            if (doc.Proc == null || !doc.HasValidMeasurements())
                return false;
            MeasResults m = doc.Measurements;
            AutoCrossover ac = new AutoCrossover(doc.GetMeasuredCurves(), doc.Proc.getCaps());
            Dictionary<Profile, double> refLevels = new Dictionary<Profile, double>(m.GetRefLevel());
            Profile first = GetProfiles()[0];
            foreach (Profile p in doc.Proc.getCaps().profiles)
                if (!ac.SpkrList.ContainsKey(p))
                {
                    ac.SpkrList.Add(p, new List<SpeakerCombination>(ac.SpkrList[first]));
                    refLevels[p] = refLevels[first];
                }
            // The automatic path makes the customisations anew (some models add to the ones given).
            Dictionary<Profile, TargetCustomizationInfo> custInfo = auto ? null : doc.Targets.Base.TargetCustomizations;
            if (auto)
                doc.Proc.getAutoTargetCustomizationInfo(owner, ac.SpkrList, ac, ref custInfo, refLevels);
            else if (!doc.Proc.getTargetCustomizationInfoFromUser(owner, ac.SpkrList, ac, ref custInfo, refLevels, m.GetRefLevelOffset(), m.GetSpkrLevels()))
                return false;
            doc.Targets.Base.TargetCustomizations = custInfo;
            doc.GenerateTargets();
            return true;
        }

        /// <summary>
        /// The profiles that have measured curves, in the document's order.
        /// </summary>
        public List<Profile> GetProfiles()
        {
            List<Profile> profiles = new List<Profile>();
            Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> curves = doc.GetMeasuredCurves();
            if (curves != null)
                profiles.AddRange(curves.Keys);
            return profiles;
        }

        public List<Speaker> GetSpeakers(Profile p)
        {
            List<Speaker> speakers = new List<Speaker>();
            Dictionary<Speaker, MeasurementCurve> curves = doc.GetMeasuredCurves(p);
            if (curves != null)
                speakers.AddRange(curves.Keys);
            return speakers;
        }

        /// <summary>
        /// The name shown for a profile: its target customisation's name, else the profile's own.
        /// </summary>
        public string this[Profile p]
        {
            get
            {
                Dictionary<Profile, TargetCustomizationInfo> tc = doc.Targets.Base.TargetCustomizations;
                TargetCustomizationInfo tci = null;
                if (tc != null && tc.TryGetValue(p, out tci) && tci != null && !string.IsNullOrEmpty(tci.Name))
                    return tci.Name;
                return p.Name;
            }
        }

        /// <summary>
        /// The profile's reference level (dB SPL), 0 when it has none.
        /// </summary>
        public double GetRefLevel(Profile p)
        {
            Dictionary<Profile, double> refLevels = doc.Measurements.GetRefLevel();
            double level = 0;
            if (refLevels != null && refLevels.TryGetValue(p, out level))
                return level;
            return 0;
        }

        /// <summary>
        /// The curves of one speaker that the document has, among those asked for: measured (blue),
        /// measured after the bass manager (light blue), target (green) and corrected (red).
        /// </summary>
        public List<CurveData> GetDisplayCurves(Profile p, Speaker s, bool showMeasured, bool showPostBm, bool showTarget, bool showCorrected)
        {
            List<CurveData> curves = new List<CurveData>();
            if (showMeasured)
                AddCurve(curves, doc.GetMeasuredCurve(p, s), Color.Blue);
            if (showPostBm)
                AddCurve(curves, doc.GetMeasuredCurvePostBm(p, s), Color.LightSkyBlue);
            if (showTarget)
                AddCurve(curves, doc.GetTargetCurve(p, s), Color.Green);
            if (showCorrected)
                AddCurve(curves, doc.GetCorrectedCurve(p, s), Color.Red);
            return curves;
        }

        internal static unsafe void AddCurve(List<CurveData> curves, MeasurementCurve curve, Color color)
        {
            if (curve == null)
                return;
            CCurve* c = curve.GetCurve();
            if (c == null)
                return;
            Module1.UpdateCurve(c);
            int count = Module1.GetCurveSize(c);
            if (count <= 0)
                return;
            double* f = Module1.GetVectorItem(Module1.GetCurveFrequencies(c), 0);
            double* m = Module1.GetVectorItem(Module1.GetCurveMagnitudes(c), 0);
            curves.Add(new CurveData(count, f, m, color, 2f));
        }

        /// <summary>
        /// The report's levels and crossovers page: for each profile its name and reference level,
        /// then one row per speaker with its level and crossover.
        /// </summary>
        public void PrintLevelsAndCrossovers(PrintPageEventArgs e, Rectangle rect, Font font)
        {
            MeasResults m = doc.Measurements;
            Dictionary<Profile, TargetCustomizationInfo> tc = doc.Targets.Base.TargetCustomizations;
            Dictionary<Profile, Dictionary<Speaker, double>> levels = m.GetSpkrLevels();
            SpeakerConfiguration cfg = new SpeakerConfiguration(
                tc ?? new Dictionary<Profile, TargetCustomizationInfo>(),
                levels ?? new Dictionary<Profile, Dictionary<Speaker, double>>(),
                m.GetRefLevelOffset(), doc.Name ?? string.Empty);

            float lineHeight = font.GetHeight(e.Graphics) * 1.5f;
            float y = rect.Top;
            float levelX = rect.Left + rect.Width * 0.4f;
            float crossoverX = rect.Left + rect.Width * 0.7f;
            using (SolidBrush black = new SolidBrush(Color.Black))
            using (Font bold = new Font(font, FontStyle.Bold))
            {
                foreach (Profile p in GetProfiles())
                {
                    e.Graphics.DrawString(string.Format("{0}    Reference level: {1:0.0} dB, offset {2:0.0} dB",
                        this[p], GetRefLevel(p), cfg.calLevel(p)), bold, black, rect.Left, y);
                    y += lineHeight;
                    e.Graphics.DrawString("Speaker", bold, black, rect.Left, y);
                    e.Graphics.DrawString("Level (dB)", bold, black, levelX, y);
                    e.Graphics.DrawString("Crossover", bold, black, crossoverX, y);
                    y += lineHeight;
                    foreach (Speaker s in GetSpeakers(p))
                    {
                        SpeakerCombination c = s.Combination;
                        string crossover;
                        if (!cfg.GetCombinationState(p, c))
                            crossover = "Off";
                        else if (!c.IsSub && cfg.isFullRange(p, c))
                            crossover = "Full Range";
                        else
                            crossover = cfg.crossover(p, c) + " Hz";
                        e.Graphics.DrawString(s.Name, font, black, rect.Left, y);
                        e.Graphics.DrawString(cfg.level(p, s).ToString("+0.0;-0.0;0.0"), font, black, levelX, y);
                        e.Graphics.DrawString(crossover, font, black, crossoverX, y);
                        y += lineHeight;
                    }
                    y += lineHeight;
                }
            }
        }

        /// <summary>
        /// The In-Room Audio Performance Report of this document, to print or preview; each print
        /// run starts again from the title page.
        /// </summary>
        public PrintDocument CreateReport()
        {
            PrintDocument document = new PrintDocument();
            document.DocumentName = "In-Room Audio Performance Report";
            Printer.PrintInfo info = null;
            Printer.ReportGenerator generator = null;
            document.BeginPrint += delegate
            {
                info = new Printer.PrintInfo(this);
                generator = new Printer.ReportGenerator(info, this);
            };
            document.PrintPage += delegate (object sender, PrintPageEventArgs e) { generator.PrintPage(sender, e); };
            document.EndPrint += delegate { info.Dispose(); };
            return document;
        }
    }
}
