using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using CGraph;
using ProcessorLib;

namespace Tests
{
    /// <summary>What the model families' tests share.</summary>
    static class TestKit
    {
        /// <summary>
        /// The document as it comes back after the program's own Save As and open.
        /// </summary>
        public static ArcDocument SaveAndOpen(Controller.ArcController c)
        {
            string path = Path.GetTempFileName();
            try
            {
                c.SaveAs(path);
                return Controller.ArcController.Open(path, null).Document;
            }
            finally
            {
                File.Delete(path);
            }
        }

        public static string[] Setters(IEnumerable<Command> cmds)
        {
            return cmds.Select(c => c.setter()).ToArray();
        }

        /// <summary>The model's target customisation XML, inside a Target element.</summary>
        public static string WriteTargetCust(Processor proc, TargetCustomizationInfo tci)
        {
            var sb = new StringBuilder();
            using (var w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("Target");
                proc.WriteXmlTargetCust(w, tci);
                w.WriteEndElement();
            }
            return sb.ToString();
        }

        /// <summary>The customisation the model reads back from that XML.</summary>
        public static TargetCustomizationInfo ReadTargetCust(Processor proc, string xml)
        {
            using (var r = XmlReader.Create(new StringReader(xml)))
            {
                r.MoveToContent();
                return proc.ReadXmlTargetCust(r);
            }
        }

        /// <summary>Once a shown dialog of the given type is open, act on it (from a timer on the UI thread).</summary>
        public static void WhenDialogShows(string type, Action<Form> act)
        {
            Timer t = new Timer();
            t.Interval = 50;
            t.Tick += (o, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.GetType().Name == type && f.Visible && !f.IsDisposed)
                    {
                        t.Stop();
                        act(f);
                        return;
                    }
                }
            };
            t.Start();
        }

        public static Control Find(Form f, string name)
        {
            return f.Controls.Find(name, true)[0];
        }

        public static void Pick(ComboBox box, string text)
        {
            box.SelectedIndex = box.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf(text);
        }
    }

    /// <summary>An EQ solution the test fills.</summary>
    class Eq : SystemEq
    {
        public Eq() { Data = new Dictionary<Profile, Dictionary<Speaker, Dictionary<Frequency, ChanEq>>>(); }
    }

    /// <summary>A dialog's detector that counts the graphs asked for and detects nothing.</summary>
    class Detector : AutoDetector
    {
        public int curves;
        public bool getCurveData(IWin32Window parent, Profile profile, SpeakerCombination speaker, TargetCustomizationInfo cust, double refLevel, ref List<CurveData> data)
        {
            curves++;
            data = new List<CurveData>();
            return true;
        }
        public bool autoDetect(IWin32Window parent, Profile profile, List<uint> validCrossoverRange, List<uint> extendedFullRangeValues, TargetCustomizationInfo dest, double refLevel)
        {
            return true;
        }
    }
}
