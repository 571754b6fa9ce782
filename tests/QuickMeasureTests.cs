/*
 * Runs the quick measurement window and its worker against a stub device, reaching private fields
 * and methods by reflection through Any. The first test connects through the device menu, chirps
 * the chosen speaker until two curves arrive, stops, then disconnects, checking the commands the
 * device got along the way. The second sets the worker's processor and comm by hand, sends a
 * reference level line and checks the offset the worker parses.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DeviceComm;
using ProcessorLib;
using Xunit;

namespace Tests
{
    [Collection("WinForms")]
    public class QuickMeasureTests
    {
        static readonly Assembly Arc = typeof(ArcApp.IWorker).Assembly;
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        static IDisposable NewWorker()
        {
            // The worker is built from a new correction file manager and false, and each test's
            // using block disposes it.
            return (IDisposable)Activator.CreateInstance(Arc.GetType("QuickMeasurementWorker"), Activator.CreateInstance(Arc.GetType("CorrectionFileManager")), false);
        }

        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, Any).GetValue(o);
        }

        static T Find<T>(Control c, string name) where T : Control
        {
            return (T)c.Controls.Find(name, true)[0];
        }

        static void Pump(Func<bool> done)
        {
            // Pumps the message loop every 10 ms for up to 60 seconds so timers and UI callbacks
            // run on this thread. If the condition still fails after that, the assertion fails.
            for (DateTime end = DateTime.Now.AddSeconds(60); !done() && DateTime.Now < end; Thread.Sleep(10))
                Application.DoEvents();
            Assert.True(done());
        }

        [Fact]
        public void QuickMeasurementShowsSuccessiveCurvesOfTheChosenSpeakerAndDisconnectLeavesArcMode()
        {
            Environment.SetEnvironmentVariable("StubDevices", "MRX 720=Quick test");
            StubDevice dev = (StubDevice)DeviceList.GetDevices()[0];
            Processor proc = Processor.Lookup(dev.Model);
            using (IDisposable worker = NewWorker())
            using (Form window = (Form)Activator.CreateInstance(Arc.GetType("ArcApp.QuickMeasurementWindow"), worker))
            using (System.Windows.Forms.Timer ok = new System.Windows.Forms.Timer())
            {
                window.Show();
                // the device menu: its first (only) device
                ok.Interval = 50;
                // The connect click opens the device menu modally. This timer ticks inside that
                // modal loop every 50 ms and closes any open menu with OK, so the first device is
                // taken.
                ok.Tick += (s, e) => { foreach (Form f in Application.OpenForms.OfType<ArcApp.SelectDeviceMenu>().ToList()) f.DialogResult = DialogResult.OK; };
                ok.Start();
                Find<Button>(window, "connect").PerformClick();
                ok.Stop();
                ComboBox speakers = Find<ComboBox>(window, "speaker");
                // Index 1 is the second speaker in the box. Its Speaker is kept to build the
                // expected chirp command.
                speakers.SelectedIndex = 1;
                Speaker s = (Speaker)speakers.SelectedItem;
                Find<Button>(window, "start").PerformClick();
                // Waiting for at least two curves means the chirp must have been sent at least
                // twice.
                Pump(() => (int)Field(window, "curveCount") >= 2);
                Find<Button>(window, "stop").PerformClick();
                // Disconnect becomes enabled only once stopping has finished.
                Pump(() => Find<Button>(window, "disconnect").Enabled);

                string chirp = proc.getArcChirpCommand(s)[0].setter(), stop = proc.getStopArcChirpCommand()[0].setter();
                Assert.True(dev.Received.Count(c => c == chirp) >= 2);
                // The last ARCCRP command sent must be the stop, not another chirp.
                Assert.Equal(stop, dev.Received.Last(c => c.StartsWith("ARCCRP")));
                Assert.NotNull(Field(window, "shown"));

                Find<Button>(window, "disconnect").PerformClick();
                foreach (Command c in proc.getArcModeExitCommand())
                    Assert.Contains(c.setter() ?? c.getter(), dev.Received);
                Assert.False(dev.Connected);
                // After disconnecting, the worker's comm field is cleared to null.
                Assert.Null(Field(worker, "comm"));
            }
        }

        [Fact]
        public void GetCurrentRefLevelParsesTheModelsReferenceLevelReply()
        {
            Environment.SetEnvironmentVariable("StubDevices", "MRX 720=Ref level");
            IDevice dev = DeviceList.GetDevices()[0];
            using (IDisposable worker = NewWorker())
            {
                Comm.Dev comm = new Comm.Dev(dev);
                // Setting proc and comm directly lets GetCurrentRefLevel run without a connect.
                worker.GetType().GetField("proc", Any).SetValue(worker, Processor.Lookup(dev.Model));
                worker.GetType().GetField("comm", Any).SetValue(worker, comm);
                comm.Send("ARCRLV-12.5");
                // A true return means the reply was parsed, and the offset field must then hold
                // -12.5.
                Assert.True((bool)worker.GetType().GetMethod("GetCurrentRefLevel", Any).Invoke(worker, null));
                Assert.Equal(-12.5, (double)Field(worker, "measuredRefLevelOffset"));
            }
        }
    }
}
