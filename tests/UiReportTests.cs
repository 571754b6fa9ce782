/*
 * Drives the main window, the printed report and the customer-info dialog directly, reaching into
 * their private fields through reflection to check what they hold. The window and report tests
 * first write the sample document with TestDocs.Write and open it with ArcController.Open before
 * building on it. The report test steps the report one page at a time, drawing each page into a
 * bitmap instead of sending it to a printer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CGraph;
using ProcessorLib;
using Xunit;

namespace Tests
{
    /// <summary>The main window, the report and the info dialog.</summary>
    [Collection("WinForms")]
    public class UiReportTests
    {
        /// <summary>
        /// Reads a private instance field by name from o's runtime type. A wrong name makes
        /// GetField return null, and the GetValue call on it then throws.
        /// </summary>
        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        [Fact]
        public unsafe void MainWindowShowsTheCurvesOfTheDocumentGivenAtStart()
        {
            string path = TestDocs.Write(Path.Combine(Path.GetTempPath(), "ui_start.xml"));
            // A file that fails to load would stop the window at its message box: fail here first.
            Controller.ArcController.Open(path, null);
            using (ArcApp.MainWindow w = new ArcApp.MainWindow(path, null))
            {
                // Uses the window's own controller, so the checks compare against the document the
                // window loaded rather than one the test opens itself.
                Controller.ArcController c = (Controller.ArcController)Field(w, "controller");
                Assert.Equal(path, c.FileName);
                Profile p = c.GetProfiles()[0];
                Speaker s = c.GetSpeakers(p)[0];
                // Takes a raw pointer into the measured curve, which is why the method is unsafe;
                // the pointer comparison below depends on it.
                CCurve* measured = c.Document.GetMeasuredCurve(p, s).GetCurve();

                CGraphControl graph = (CGraphControl)Field(w, "graph");
                // xydata is the graph's private list of plotted series. Entry 0 is expected to be
                // the measured curve, drawn in blue.
                List<CurveData> shown = (List<CurveData>)typeof(CGraphControl).GetField("xydata", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(graph);
                Assert.Equal(Color.Blue, shown[0].color);
                Assert.Equal(measured->freqs.count, shown[0].cnt);
                // Compares pointers, so the plotted series must use the measured curve's magnitude
                // buffer itself, not a copy of its values.
                Assert.True(measured->mags.data == shown[0].ydata);
                Assert.Contains(shown, d => d.color == Color.Green);
                // The caption is the profile name and the speaker name joined by one space.
                Assert.Equal(p.Name + " " + s.Name, graph.Caption.Name);
            }
        }

        [Fact]
        public void ReportHasTitleThenGraphsTwoToAPageByProfileThenLevels()
        {
            string path = TestDocs.Write(Path.Combine(Path.GetTempPath(), "ui_report.xml"));
            Controller.ArcController c = Controller.ArcController.Open(path, null);
            List<string> pages = new List<string>();
            using (Printer.PrintInfo info = new Printer.PrintInfo(c))
            using (Bitmap page = new Bitmap(850, 1100))
            using (Graphics g = Graphics.FromImage(page))
            {
                Assert.Equal("ui_report.xml", info.filename);
                Assert.Equal(TestDocs.Model, info.modelName);
                Assert.Equal(c.Document.Measurements.Base.MeasurementDate.ToString(), info.measurementsDate);
                Assert.Equal(File.GetLastWriteTime(path).ToString(), info.lastModifiedDate);
                Assert.Equal("Jane Owner", info.customerInfo.SystemOwner);
                Assert.Equal("Den, two seats", info.customerInfo.Notes);

                Printer.ReportGenerator report = new Printer.ReportGenerator(info, c);
                PrintPageEventArgs e;
                do
                {
                    // Reads the state before PrintPage, because PrintPage advances info.state; the
                    // value read here names the page this call prints.
                    Printer.PrintState state = info.state;
                    // Clears both captions on every pass, so a graph page that fills only graph1
                    // records an empty name after the bar.
                    info.graph1.Caption.Name = info.graph2.Caption.Name = "";
                    // Margins of 50 on an 850 by 1100 page leave a 750 by 1000 print area.
                    e = new PrintPageEventArgs(g, new Rectangle(50, 50, 750, 1000), new Rectangle(0, 0, 850, 1100), null);
                    // The 20-page cap ends the loop if HasMorePages never turns false, so the
                    // assertions can still report the pages that were seen.
                    report.PrintPage(null, e);
                    pages.Add(state == Printer.PrintState.GraphPage ? (info.graph1.Caption.Name + "|" + info.graph2.Caption.Name) : state.ToString());
                } while (e.HasMorePages && pages.Count < 20);
                Assert.Equal(Printer.PrintState.Done, info.state);
            }

            // With 2 profiles of 3 speakers each, the pages are the title, then two graph pages
            // per profile (speakers 0 and 1, then speaker 2 alone), then the level page: 6 pages
            // in all.
            List<string> expected = new List<string> { "TitlePage" };
            foreach (Profile p in c.GetProfiles())
            {
                List<Speaker> s = c.GetSpeakers(p);
                Assert.Equal(3, s.Count);
                expected.Add(p.Name + " " + s[0].Name + "|" + p.Name + " " + s[1].Name);
                expected.Add(p.Name + " " + s[2].Name + "|");
            }
            expected.Add("LevelPage");
            Assert.Equal(2, c.GetProfiles().Count);
            Assert.Equal(expected, pages);
        }

        [Fact]
        public void EditInfoWindowChangesTheInfoOnlyOnOk()
        {
            ArcDoc.PrintInfoFromUser info = new ArcDoc.PrintInfoFromUser();
            info.SystemOwner = "Before";
            // The same info object goes through Cancel first and then OK, so the Cancel pass also
            // checks that nothing typed reaches it.
            foreach (string button in new[] { "cancelBtn", "okBtn" })
                using (ArcApp.EditInfoWindow w = new ArcApp.EditInfoWindow(info))
                {
                    w.Show();
                    w.Controls["systemOwner"].Text = "After";
                    w.Controls["notes"].Text = "Note";
                    ((Button)w.Controls[button]).PerformClick();
                    w.Close();
                    // After Cancel the values must still be Before and the empty default for
                    // Notes; after OK they must be the typed text.
                    Assert.Equal(button == "okBtn" ? "After" : "Before", info.SystemOwner);
                    Assert.Equal(button == "okBtn" ? "Note" : "", info.Notes);
                }
        }
    }
}
