/*
 * Drives the measuring worker end to end against a stub device chosen through the StubDevices
 * environment variable, then checks what it measured. Device picks the model and makes it answer,
 * Worker builds the worker by reflection from the processor and device, and either the real worker
 * window or the recording LogWindow runs it, after which Results reads its output. CheckAndReopen
 * accepts those results into a controller, compares the combined curves with the reference level,
 * then saves and reopens the document. The last test silences the device partway through to check
 * that the worker gives up with a single message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DeviceComm;
using ProcessorLib;
using Xunit;
using static Tests.TestKit;

namespace Tests
{
    /// <summary>The measuring worker against the stand-in device and microphone, and its document.</summary>
    [Collection("WinForms")]
    public class MeasureTests
    {
        /// <summary>A worker window that keeps the log and the messages.</summary>
        class LogWindow : ArcApp.IBaseWorkerWindow
        {
            /// <summary>
            /// Both lists only grow. Tests read them after DoWork, either to build a failure text
            /// or to check that no message was shown.
            /// </summary>
            public List<string> Log = new List<string>(), Messages = new List<string>();
            /// <summary>
            /// Optional hook that runs after each log line is stored. The silent-device test uses
            /// it to change the device while the worker is running.
            /// </summary>
            public Action<string> OnLog;
            public IntPtr Handle { get { return IntPtr.Zero; } }
            /// <summary>
            /// Records the text and answers OK every time, so a worker that asks a question never
            /// waits on a user.
            /// </summary>
            public DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                Messages.Add(text);
                return DialogResult.OK;
            }
            public void AppendToLog(string text)
            {
                Log.Add(text);
                if (OnLog != null)
                    OnLog(text);
            }
            public void SetProgress(int permille) { }
        }

        static StubDevice Device(string model)
        {
            // The variable holds model=name, and the first entry of the freshly read device list
            // is taken. Each call therefore replaces whatever device an earlier test set up.
            Environment.SetEnvironmentVariable("StubDevices", model + "=Measure test");
            StubDevice dev = (StubDevice)DeviceList.GetDevices()[0];
            // Set explicitly because a test may later turn it off.
            dev.Answering = true;
            return dev;
        }

        static ArcApp.IWorker Worker(Processor proc, IDevice dev)
        {
            // The worker type is found by name in the application assembly and built with its
            // (processor, device) constructor. A missing type or constructor fails here rather
            // than in the assertions.
            Type t = typeof(ArcApp.IWorker).Assembly.GetType("MeasuringWorker");
            return (ArcApp.IWorker)Activator.CreateInstance(t, proc, dev);
        }

        static MeasResults Results(ArcApp.IWorker w)
        {
            // Read by reflection. It is null when the worker ended without results, which the
            // silent-device test checks.
            return (MeasResults)w.GetType().GetProperty("Results").GetValue(w);
        }

        /// <summary>
        /// One curve per measurement, every position of each speaker combined into one curve that
        /// sits, balanced, at the reference level (non-subs); the document saves and reopens with
        /// them and the context. Returns the reopened context.
        /// </summary>
        static MeasurementContext CheckAndReopen(MeasResults m, Processor proc, int positions)
        {
            Dictionary<MeasurementInfo, MeasurementCurve> originals = m.Base.GetOriginalSpeakerMeasurements();
            Controller.ArcController c = new Controller.ArcController(new ArcDocument(null, null), null);
            // Acceptance goes into a controller over an empty document, and that controller is
            // what SaveAndOpen later saves.
            c.AcceptMeasurements(m, proc, null);
            Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> combined = m.GetCombinedResults();
            // Every combined curve must stand for exactly positions originals. For example, five
            // positions and three speakers in one profile need 15 original measurements.
            Assert.Equal(originals.Count, positions * combined.Values.Sum(byS => byS.Count));
            foreach (var byP in combined)
                foreach (var byS in byP.Value.Where(kvp => !kvp.Key.IsSub))
                    Assert.InRange(MeasResults.BandLevel(byS.Value, false) - m.get_RefLevel(byP.Key), -0.01, 0.01);

            ArcDocument opened = SaveAndOpen(c);
            Assert.Equal(originals.Count, opened.Measurements.Base.GetOriginalSpeakerMeasurements().Count);
            // Compared to six decimals as one sum over all profiles and speakers, so a lost or
            // changed level shows up whatever the dictionary order.
            Assert.Equal(m.GetSpkrLevels().Values.Sum(l => l.Values.Sum()), opened.Measurements.GetSpkrLevels().Values.Sum(l => l.Values.Sum()), 6);
            Assert.NotNull(opened.Measurements.Base.Context);
            return opened.Measurements.Base.Context;
        }

        /// <summary>
        /// Runs the measuring worker of a model that asks nothing, without its window: it must end
        /// OK with no message.
        /// </summary>
        static MeasResults MeasureWithoutPrompt(Processor proc, StubDevice dev)
        {
            ArcApp.IWorker worker = Worker(proc, dev);
            LogWindow log = new LogWindow();
            // With null owner and arguments, the worker runs straight through on this thread,
            // reporting only to the log window.
            DialogResult r = worker.DoWork(log, null, null);
            // The failure text joins the log and the messages with |, so a failed run shows what
            // happened.
            Assert.True(r == DialogResult.OK, string.Join("|", log.Log.Concat(log.Messages)));
            Assert.Empty(log.Messages);
            return Results(worker);
        }

        [Fact]
        public void AnX20ModelMeasuresWhatItsPromptAsksInTheWorkerWindow()
        {
            StubDevice dev = Device("MRX 520");
            Processor proc = Processor.Lookup(dev.Model);
            ArcApp.IWorker worker = Worker(proc, dev);
            // The prompt: every other profile the same as the first, five positions.
            WhenDialogShows("MrxX20MeasurementPrompt", f =>
            {
                // Starting at 1, every sameAs box that exists gets index 1, so each later profile
                // copies the first. The loop stops at the first missing box.
                for (int i = 1; f.Controls.Find("sameAs" + i, true).Length > 0; i++)
                    ((ComboBox)Find(f, "sameAs" + i)).SelectedIndex = 1;
                ((Button)Find(f, "okBtn")).PerformClick();
            });
            // RunModal returns once the worker has finished, after the handler above has answered
            // the prompt.
            Assert.Equal(DialogResult.OK, ArcApp.IWorkerWindow.Create(worker).RunModal(null));

            MeasResults m = Results(worker);
            // Only Config1 was measured, since every other profile copies it.
            Assert.Equal(new[] { BasicProfile.Config1 }, m.Base.GetOriginalSpeakerMeasurements().Keys.Select(i => i.getProfile()).Distinct());
            MrxX20MeasurementContext ctx = (MrxX20MeasurementContext)CheckAndReopen(m, proc, 5);
            // The reopened context still maps Config2 to Config1.
            Assert.Equal(BasicProfile.Config1, ctx[BasicProfile.Config2]);
            // The very last command the device received must be the final setter of the exit list.
            Assert.Equal(proc.getArcModeExitCommand().Last().setter(), dev.Received.Last());
        }

        [Fact]
        public void ASubMeasuresItsAutomaticList()
        {
            StubDevice dev = Device("SW112");
            Processor proc = Processor.Lookup(dev.Model);
            MeasResults m = MeasureWithoutPrompt(proc, dev);
            // One chirp start per position, so five positions give five ARCCRP1 commands.
            Assert.Equal(5, dev.Received.Count(r => r == "ARCCRP1"));
            CheckAndReopen(m, proc, 5);
            // The sub's level in Config1 is zero to six decimals.
            Assert.Equal(0.0, m[BasicProfile.Config1, BasicSpeaker.Subwoofer], 6);
        }

        [Fact]
        public void AUniFiModelTurnsItsProcessingOffAndMeasuresLeftRightAndSub()
        {
            StubDevice dev = Device("Uni-Fi AMP-EV");
            Processor proc = Processor.Lookup(dev.Model);
            MeasResults m = MeasureWithoutPrompt(proc, dev);
            Assert.Contains("ARCEN0", dev.Received);
            Assert.Equal(new[] { BasicSpeaker.FrontLeft, BasicSpeaker.FrontRight, BasicSpeaker.Subwoofer },
                m.Base.GetOriginalSpeakerMeasurements().Keys.Select(i => i.getSpeaker()).Distinct());
            CheckAndReopen(m, proc, 5);
        }

        [Fact]
        public void ADeviceThatStopsAnsweringEndsTheMeasurementWithAMessage()
        {
            StubDevice dev = Device("SW112");
            ArcApp.IWorker worker = Worker(Processor.Lookup(dev.Model), dev);
            LogWindow log = new LogWindow();
            // The device stops answering at the first log line beginning with "Measuring", so the
            // failure falls inside measuring rather than setup.
            log.OnLog = text => { if (text.StartsWith("Measuring")) dev.Answering = false; };
            DateTime start = DateTime.Now;
            // The worker must end with Cancel rather than an exception. The 20-second bound limits
            // how long it may wait on replies.
            Assert.Equal(DialogResult.Cancel, worker.DoWork(log, null, null));
            Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(20));
            // Exactly one message, and it names the missing reply.
            Assert.Contains("No reply from the device", Assert.Single(log.Messages));
            Assert.Null(Results(worker));
        }
    }
}
