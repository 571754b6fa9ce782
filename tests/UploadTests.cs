/*
 * Runs the program's upload worker against a StubDevice chosen through the StubDevices environment
 * variable. It compares what the device received with what the model's getUploadCommands builds
 * for the same document. Doc builds the document and Expected turns the model's commands into
 * strings. Upload runs the worker with a Window that records messages, and SentInOrder counts how
 * far the received commands follow the expected ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DeviceComm;
using ProcessorLib;
using Xunit;

namespace Tests
{
    /// <summary>Uploading a document's EQ to the stand-in device through the upload worker.</summary>
    public class UploadTests
    {
        /// <summary>
        /// Records every message the worker shows and answers OK to each, so no call waits for a
        /// user.
        /// </summary>
        class Window : ArcApp.IBaseWorkerWindow
        {
            public readonly List<string> messages = new List<string>();
            public IntPtr Handle { get { return IntPtr.Zero; } }
            public DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { messages.Add(text); return DialogResult.OK; }
            public void AppendToLog(string text) { }
            public void SetProgress(int permille) { }
        }

        /// <summary>
        /// The small MRX 720 document with an X20 context, a customisation for each of the model's
        /// profiles and a Solution: a gain of 2 (and 8 flat biquads) on a speaker of its first profile.
        /// </summary>
        static ArcDocument Doc()
        {
            // Uses a unique name so that runs never share the file. The file is deleted as soon as
            // the document has loaded.
            string path = Path.Combine(Path.GetTempPath(), "upload-" + Guid.NewGuid() + ".xml");
            ArcDocument doc = Controller.ArcController.Open(TestDocs.Write(path), null).Document;
            File.Delete(path);
            // Sets every X20 selection to NA before the context is attached to the measurements.
            MrxX20MeasurementContext ctx = new MrxX20MeasurementContext();
            ctx.BackAmpSelection = X20BackAmpSelection.NA;
            ctx.Height2AmpSelection = X20Height2AmpSelection.NA;
            ctx.Height1Selection = X20Height1Selection.NA;
            ctx.Height2Selection = X20Height2Selection.NA;
            doc.Measurements.Base.Context = ctx;
            Profile p = doc.Measurements.GetCombinedResults().Keys.First();
            // the model sends every profile's settings: a customisation for each, as measuring gives
            Dictionary<Profile, TargetCustomizationInfo> tc = doc.Targets.Base.TargetCustomizations;
            // The missing profiles share the first profile's customisation object.
            foreach (Profile other in doc.Proc.getCaps().profiles.Where(o => !tc.ContainsKey(o)))
                tc.Add(other, tc[p]);
            ArcDoc.EqSolution eq = new ArcDoc.EqSolution();
            // Adds a gain of 2.0 with 8 at 48 kHz on the first speaker in p's combined results.
            eq.AddGain(p, doc.Measurements.GetCombinedResults()[p].Keys.First(), BasicFrequency.Fs48000, 2.0, 8);
            // Rebuilds the document through ArcDoc.File.Create so that it carries the new
            // EqSolution alongside the original parts.
            return new ArcDocument(ArcDoc.File.Create(doc.Proc, doc.Name, doc.ProductName, doc.Measurements.Base,
                doc.Targets.Base, eq, doc.PrintInfo), null);
        }

        /// <summary>What the model's upload sends for the document, command by command.</summary>
        static List<string> Expected(Processor proc, ArcDocument doc)
        {
            lock (CProcessorLib.FentetiaProc.Lock)
                return proc.getUploadCommands(doc.EqResults, new SpeakerConfiguration(doc.Targets.Base.TargetCustomizations,
                    doc.Measurements.GetSpkrLevels(), doc.Measurements.GetRefLevelOffset(), doc.Name), doc.Measurements.Base.Context)
                    .Select(c => c.setter() ?? c.getter()).Where(c => c != null).ToList();
        }

        /// <summary>
        /// How many of the expected commands the device received, in order (the upload's time stamp
        /// may differ).
        /// </summary>
        static int SentInOrder(List<string> expected, List<string> received)
        {
            int n = 0;
            foreach (string r in received)
                if (n < expected.Count && (r == expected[n] || r.StartsWith("ARCTIM") && expected[n].StartsWith("ARCTIM")))
                    n++;
            return n;
        }

        static DialogResult Upload(ArcDocument doc, StubDevice dev, Window window)
        {
            // Creates UploadWorker by name through reflection, from the device's model, the device
            // and the document. DoWork returns the resulting dialog result.
            ArcApp.IWorker worker = (ArcApp.IWorker)Activator.CreateInstance(typeof(ArcApp.IWorker).Assembly.GetType("UploadWorker"),
                Processor.Lookup(dev.Model), dev, doc);
            return worker.DoWork(window, null, null);
        }

        [Fact]
        public void EveryUploadCommandIsSentInOrderAndAnsweredOk()
        {
            // The device list is built from this variable, which maps the test model to a device
            // name; the first device in the list is used.
            Environment.SetEnvironmentVariable("StubDevices", TestDocs.Model + "=Upload test");
            StubDevice dev = (StubDevice)DeviceList.GetDevices()[0];
            ArcDocument doc = Doc();
            Assert.True(doc.HasValidEqResults());
            Window window = new Window();
            Assert.Equal(DialogResult.OK, Upload(doc, dev, window));
            List<string> expected = Expected(Processor.Lookup(dev.Model), doc);
            Assert.Contains(expected, c => c.StartsWith("ARCBLK"));
            // Equal counts mean every expected command arrived in order, even with other commands
            // in between.
            Assert.Equal(expected.Count, SentInOrder(expected, dev.Received));
            // The last command received must be the final ARC-mode exit command.
            Assert.Equal(Processor.Lookup(dev.Model).getArcModeExitCommand().Last().setter(), dev.Received.Last());
            Assert.Contains("uploaded", window.messages.Single());
        }

        [Fact]
        public void ARefusedCommandStopsTheUploadAndSaysSo()
        {
            Environment.SetEnvironmentVariable("StubDevices", TestDocs.Model + "=Refusing device");
            StubDevice dev = (StubDevice)DeviceList.GetDevices()[0];
            ArcDocument doc = Doc();
            List<string> expected = Expected(doc.Proc, doc);
            // Finds the position of the ARC name command, which the device refuses once Refuse is
            // set to ARCNAM.
            int refused = expected.FindIndex(c => c.StartsWith("ARCNAM"));
            dev.Refuse = "ARCNAM";
            Window window = new Window();
            Assert.Equal(DialogResult.Cancel, Upload(doc, dev, window));
            // Commands up to and including the refused one arrived in order, and none of the
            // expected ones after it.
            Assert.Equal(refused + 1, SentInOrder(expected, dev.Received));
            // Even after the refusal, the worker still leaves ARC mode last.
            Assert.Equal(Processor.Lookup(dev.Model).getArcModeExitCommand().Last().setter(), dev.Received.Last());
            Assert.StartsWith("Command failed: Setting the ARC name", window.messages.Single());
        }
    }
}
