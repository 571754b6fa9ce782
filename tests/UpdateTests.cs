/*
 * Runs the program's update check from the main window's Help menu, with the server folder set by
 * the StubUpdateServer environment variable. The outcome is read from the menu item's text and
 * from UpdateManager's members through reflection. Check owns the window and clears the variable
 * afterwards. Each test supplies a server folder and an action that runs before the window is
 * disposed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program update check (UpdateManager) through the main window's Help menu, against the
    /// update-server stand-in.
    /// </summary>
    [Collection("WinForms")]
    public class UpdateTests
    {
        /// <summary>
        /// Clicks Help > Check for updates with the update server at server (null: the stand-in
        /// beside the tests) and waits for the check to settle; after is given the window and its
        /// UpdateManager, and the item's text is returned.
        /// </summary>
        static string Check(string server, Action<ArcApp.MainWindow, object> after)
        {
            // Set before the window is built, and cleared in finally so that later tests never see
            // this server.
            Environment.SetEnvironmentVariable("StubUpdateServer", server);
            try
            {
                // Opens no document; the second argument is a fresh temporary file path.
                using (ArcApp.MainWindow w = new ArcApp.MainWindow(null, Path.GetTempFileName()))
                {
                    w.Show();
                    ToolStripMenuItem item = (ToolStripMenuItem)w.MainMenuStrip.Items.Cast<ToolStripMenuItem>()
                        .First(m => m.Text == "&Help").DropDownItems[0];
                    Assert.Equal("Check for &updates...", item.Text);
                    item.PerformClick();
                    object manager = typeof(ArcApp.MainWindow).GetField("updateManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(w);
                    // Polls for up to 400 × 25 ms = 10 s, pumping messages so the worker's
                    // completion can run on this thread. The loop stops once the worker is idle
                    // and the item text has changed.
                    for (int i = 0; i < 400 && (BackgroundWorkerOf(manager).IsBusy || item.Text == "Check for &updates..."); i++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(25);
                    }
                    // The item must show UpdateStatus unchanged.
                    Assert.Equal((string)manager.GetType().GetProperty("UpdateStatus").GetValue(manager), item.Text);
                    after(w, manager);
                    return item.Text;
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("StubUpdateServer", null);
            }
        }

        static System.ComponentModel.BackgroundWorker BackgroundWorkerOf(object manager)
        {
            return (System.ComponentModel.BackgroundWorker)manager.GetType().GetField("updBackgroundWorker", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
        }

        [Fact]
        public void ANewerVersionIsDownloadedAndItsInstallerStarted()
        {
            string installer = null;
            // Reads FilePath inside Check, while the window and its manager still exist.
            string text = Check(null, (w, m) => installer = (string)m.GetType().GetProperty("FilePath").GetValue(m));
            Assert.Equal("Installing v1.9.7100...", text);
            // Waits up to 200 × 50 ms = 10 s for a file named after the installer with .ran
            // appended, then asserts it is there and deletes it.
            for (int i = 0; i < 200 && !File.Exists(installer + ".ran"); i++)
                System.Threading.Thread.Sleep(50);
            Assert.True(File.Exists(installer + ".ran"));
            File.Delete(installer + ".ran");
        }

        [Fact]
        public void TheSameVersionIsNoUpdate()
        {
            string server = Path.Combine(Path.GetTempPath(), "updtest" + Guid.NewGuid().ToString("N"));
            // The server folder holds only program/version.txt with 1.9.7092, and this must count
            // as no update.
            Directory.CreateDirectory(Path.Combine(server, "program"));
            File.WriteAllText(Path.Combine(server, "program", "version.txt"), "1.9.7092\n");
            Assert.Equal("No new updates found", Check(server, (w, m) => { }));
        }

        [Fact]
        public void AnUnreachableServerGivesAnErrorStatus()
        {
            bool allow = true;
            // Points at a folder name that does not exist. AllowForceCheck is read before the
            // window is disposed.
            string text = Check(Path.Combine(Path.GetTempPath(), "no-such-server" + Guid.NewGuid().ToString("N")), (w, m) => allow = (bool)m.GetType().GetProperty("AllowForceCheck").GetValue(m));
            Assert.Equal("Update canceled", text);
            Assert.False(allow);
        }
    }
}
