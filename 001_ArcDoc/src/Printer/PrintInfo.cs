using System;
using System.Collections.Generic;
using System.Drawing;

using CGraph;
using ProcessorLib;

namespace Printer
{
    /// <summary>
    /// What one print run of the report needs: fonts, logos (none in this build: the report
    /// draws them only when set), the section being printed, the title page texts, the two graphs
    /// of a graph page, and the cursor over every profile's speakers.
    /// </summary>
    public class PrintInfo : IDisposable
    {
        public Image arc1mLogo;
        public Image renlanoLogo;

        public Font smallFont;
        public Font mediumFont;
        public Font bigFont;

        public PrintState state;

        public string filename;
        public string modelName;
        public string measurementsDate;
        public string lastModifiedDate;
        public PrintInformation customerInfo;

        public CGraphControl graph1;
        public CGraphControl graph2;

        // Every profile's speakers in the order the graph pages show them; next is the one to print.
        private List<KeyValuePair<Profile, Speaker>> speakers;
        private int next;

        public PrintInfo(global::Controller.ArcController controller)
        {
            ArcDocument doc = controller.Document;
            smallFont = new Font("Tahoma", 10f);
            mediumFont = new Font("Tahoma", 14f);
            bigFont = new Font("Tahoma", 24f, FontStyle.Bold);
            state = PrintState.TitlePage;

            string path = controller.FileName;
            filename = path != null ? System.IO.Path.GetFileName(path) : "Untitled";
            modelName = doc.ProductName;
            measurementsDate = doc.Measurements.Base.MeasurementDate.ToString();
            lastModifiedDate = (path != null && System.IO.File.Exists(path) ? System.IO.File.GetLastWriteTime(path) : DateTime.Now).ToString();
            customerInfo = doc.PrintInfo;

            graph1 = new CGraphControl();
            graph2 = new CGraphControl();

            speakers = new List<KeyValuePair<Profile, Speaker>>();
            foreach (Profile p in controller.GetProfiles())
                foreach (Speaker s in controller.GetSpeakers(p))
                    speakers.Add(new KeyValuePair<Profile, Speaker>(p, s));
            next = 0;
        }

        /// <summary>
        /// Gives the next speaker to print and its profile, and moves past it.
        /// </summary>
        public void NextSpeaker(ref Profile p, ref Speaker s, global::Controller.ArcController controller)
        {
            p = speakers[next].Key;
            s = speakers[next].Value;
            next++;
        }

        public bool IsDone()
        {
            return next >= speakers.Count;
        }

        /// <summary>
        /// True when the next speaker belongs to another profile than the one given last.
        /// </summary>
        public bool NextSpeakerIsNewProfile()
        {
            if (next == 0 || IsDone())
                return true;
            return (object)speakers[next].Key != (object)speakers[next - 1].Key;
        }

        public void Dispose()
        {
            smallFont.Dispose();
            mediumFont.Dispose();
            bigFont.Dispose();
            graph1.Dispose();
            graph2.Dispose();
        }
    }
}
