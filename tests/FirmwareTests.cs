using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DeviceComm;
using ProcessorLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Module1.RunFirmwareUpdate as the Device menu runs it, against the stand-in device and the
    /// update-server stand-in; the dialogs are answered as a user would.
    /// </summary>
    [Collection("WinForms")]
    public class FirmwareTests
    {
        const string Model = "SW112";

        /// <summary>
        /// Runs the update with the device named name listed alone; the device dialog is accepted,
        /// every message box answered with answer (its text kept in messages), and the file dialog
        /// given file.
        /// </summary>
        static DialogResult Run(string model, string name, DialogResult answer, string file, List<string> messages)
        {
            // Set before the update runs so the device list it shows holds only this model under
            // this name.
            Environment.SetEnvironmentVariable("StubDevices", model + "=" + name);
            // Each form is handled once; without this the timer would answer the same dialog again
            // on every tick while it stays open.
            HashSet<Form> seen = new HashSet<Form>();
            Timer t = new Timer();
            t.Interval = 50;
            // A WinForms timer ticks on the UI thread's message loop, which the modal dialogs keep
            // pumping, so the handler runs while the update routine waits on them.
            t.Tick += (o, e) =>
            {
                // Copied first because setting DialogResult closes a modal form and changes
                // OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!f.Visible || f.IsDisposed || !seen.Add(f))
                        continue;
                    string type = f.GetType().Name;
                    if (type == "SelectDeviceMenu")
                        f.DialogResult = DialogResult.OK;
                    else if (type == "MessageBoxForm")
                    {
                        // The text is read from the message box's private field, as the form
                        // exposes it no other way.
                        messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f));
                        f.DialogResult = answer;
                    }
                    else if (type == "DialogForm")
                    {
                        List<Control> all = All(f).ToList();
                        // The file name goes into the plain editable combo box, the one whose type
                        // is exactly ComboBox, before Open is clicked.
                        all.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown && c.GetType() == typeof(ComboBox)).Text = file;
                        all.OfType<Button>().First(b => b.Text.Contains("Open")).PerformClick();
                    }
                }
            };
            t.Start();
            try
            {
                MethodInfo run = typeof(ArcApp.IWorker).Assembly.GetType("Module1").GetMethod("RunFirmwareUpdate", BindingFlags.Static | BindingFlags.NonPublic);
                return (DialogResult)run.Invoke(null, new object[] { null });
            }
            finally
            {
                // Stopped in finally so a failing run leaves no timer answering later tests'
                // dialogs.
                t.Stop();
            }
        }

        /// <summary>
        /// Depth-first, each control yielded before its own children.
        /// </summary>
        static IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in All(child))
                    yield return d;
            }
        }

        /// <summary>
        /// Every command of getUpdateCommands for the update file reached the device, in order,
        /// and the version was read before and after.
        /// </summary>
        static void AssertUpdated(string name, string updFile)
        {
            StubDevice dev = (StubDevice)DeviceList.GetDevices().First(d => d.Name == name);
            List<Command> expected;
            using (BinaryReader br = new BinaryReader(File.OpenRead(updFile)))
                expected = Processor.Lookup(Model).GetFirmwareReprogrammer().getUpdateCommands(br, Path.GetFileName(updFile));
            List<string> received = dev.Received;
            int at = 0;
            foreach (Command c in expected)
            {
                // Each search starts at the previous match, so expected commands must arrive in
                // this order though others may come between; a command without a setter is matched
                // by its getter.
                at = received.IndexOf(c.setter() ?? c.getter(), at);
                Assert.True(at >= 0, "not sent: " + (c.setter() ?? c.getter()));
            }
            // Exactly two version queries, the last one after the final update command.
            Assert.Equal(2, received.Count(r => r == "IDS?"));
            Assert.True(received.LastIndexOf("IDS?") > at);
        }

        [Fact]
        public void UpdateFromALocalFileTakesItsVersionFromTheFileName()
        {
            string dir = Path.Combine(Path.GetTempPath(), "fwtest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, Model + "_v1.2.3.upd");
            File.WriteAllBytes(file, Enumerable.Range(0, 300).Select(i => (byte)i).ToArray());
            List<string> messages = new List<string>();

            // The single message box is answered Yes; its text is not checked here.
            Assert.Equal(DialogResult.OK, Run(Model, "Local update", DialogResult.Yes, file, messages));
            Assert.Single(messages);
            AssertUpdated("Local update", file);

            // A file name without a whole version is refused with a message.
            File.Move(file, file = Path.Combine(dir, Model + "_v1.2.upd"));
            messages.Clear();
            Assert.Equal(DialogResult.Cancel, Run(Model, "Unversioned update", DialogResult.Yes, file, messages));
            Assert.Equal("Invalid update file selected", messages.Last());
        }

        [Fact]
        public void UpdateFromTheUpdateServerWhenItIsNewer()
        {
            List<string> messages = new List<string>();
            Assert.Equal(DialogResult.OK, Run(Model, "Server update", DialogResult.No, null, messages));
            Assert.Single(messages);
            AssertUpdated("Server update", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateServer", "firmware", Model + "_2.upd"));
        }

        [Fact]
        public void AModelWithoutFirmwareUpdatesSaysSo()
        {
            List<string> messages = new List<string>();
            Assert.Equal(DialogResult.Cancel, Run("MRX 720", "No firmware", DialogResult.OK, null, messages));
            Assert.Equal(new[] { "The MRX 720 does not support firmware updates via ARC2" }, messages);
            // The refusal must come before any command reaches the device.
            Assert.Empty(((StubDevice)DeviceList.GetDevices()[0]).Received);
        }
    }
}
