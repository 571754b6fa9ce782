using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ArcApp;
using CProcessorLib;
using DeviceComm;
using ProcessorLib;

/// <summary>
/// Uploads the document's EQ to a device: connects, enters ARC mode, sends the model's upload
/// commands one by one, leaves ARC mode and says how it went.
/// </summary>
class UploadWorker : IWorker
{
    public UploadWorker(ProcessorLib.Processor proc, DeviceComm.IDevice dev, ArcDocument doc)
    {
        this.proc = proc;
        this.dev = dev;
        this.doc = doc;
    }

    public override string Caption { get { return "Uploading EQ..."; } }

    public override DialogResult InitialSetup(IWin32Window window)
    {
        return DialogResult.OK;
    }

    public override DialogResult DoWork(IBaseWorkerWindow window, BackgroundWorker bw, DoWorkEventArgs args)
    {
        Comm.Dev comm = ConnectToDevice(window, dev);
        if (comm == null)
            return DialogResult.Cancel;
        // the models build their upload commands only while the processor lock is held
        lock (FentetiaProc.Lock)
        {
            try
            {
                MeasResults m = doc.Measurements;
                List<Command> commands = proc.getUploadCommands(doc.EqResults, new SpeakerConfiguration(doc.Targets.Base.TargetCustomizations,
                    m.GetSpkrLevels(), m.GetRefLevelOffset(), doc.Name ?? string.Empty), m.Base.Context);
                if (!Helper.Set(bw, this, window, comm, proc.getArcModeEnterCommand(false), true))
                    return DialogResult.Cancel;
                UserAppendToLog(window, "Uploading EQ...");
                for (int i = 0; i < commands.Count; i++)
                {
                    if (!Helper.Set(bw, this, window, comm, commands[i], true))
                    {
                        UserAppendToLog(window, "Upload failed.");
                        return DialogResult.Cancel;
                    }
                    SetProgress(window, (i + 1) * 1000 / commands.Count);
                }
            }
            finally
            {
                Helper.TrySet(bw, this, window, comm, proc.getArcModeExitCommand(), false);
                comm.Dispose();
            }
        }
        UserAppendToLog(window, "Upload complete.");
        MessageBox(window, string.Format("The EQ was uploaded to {0}.", dev.Name), "Room Correction 2", MessageBoxButtons.OK, MessageBoxIcon.Information);
        return DialogResult.OK;
    }

    ProcessorLib.Processor proc;
    DeviceComm.IDevice dev;
    ArcDocument doc;
}
