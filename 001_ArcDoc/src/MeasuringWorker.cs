using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ArcApp;
using Comm;
using DeviceComm;
using ProcessorLib;

/// <summary>
/// Takes a new set of measurements from the selected device: ARC mode, the model's pre-measurement
/// queries, its measurement prompt and setup commands, then for each measurement its start
/// commands, one sweep through the microphone and its stop commands; leaves ARC mode at the end.
/// </summary>
class MeasuringWorker : IWorker
{
    public MeasuringWorker(Processor proc, IDevice dev)
    {
        this.proc = proc;
        this.dev = dev;
    }

    /// <summary>The measurements taken, with the context of the prompt; null until DoWork succeeds.</summary>
    public MeasResults Results
    {
        get { return results; }
    }

    public override string Caption { get { return "Measuring..."; } }

    public override DialogResult InitialSetup(IWin32Window window)
    {
        return DialogResult.OK;
    }

    bool Set(List<Command> commands)
    {
        return Helper.Set(worker, this, window, comm, commands, true);
    }

    /// <summary>
    /// The model's measurement prompt, on the window's thread when the worker runs on its own.
    /// </summary>
    bool GetMeasurementInfoFromUser(PreMeasurementInfo info)
    {
        bool ok = false;
        MethodInvoker ask = () => ok = proc.getMeasurementInfoFromUser(window, ref measurementList, ref setupCommands, ref context, info);
        Control owner = window as Control;
        if (owner != null && owner.InvokeRequired)
            owner.Invoke(ask);
        else
            ask();
        return ok && measurementList != null;
    }

    public override DialogResult DoWork(IBaseWorkerWindow wind, BackgroundWorker bw, DoWorkEventArgs args)
    {
        this.window = wind;
        this.worker = bw;

        comm = ConnectToDevice(window, dev);
        if (comm == null)
            return DialogResult.Cancel;
        try
        {
            if (!Set(proc.getArcModeEnterCommand(true)))
                return DialogResult.Cancel;

            // The queries fill the info that the prompt reads.
            List<Command> preSetupCommands = null;
            PreMeasurementInfo info = null;
            if (proc.getPreMeasCommands(ref preSetupCommands, ref info) && !Set(preSetupCommands))
                return DialogResult.Cancel;

            if (!GetMeasurementInfoFromUser(info))
            {
                UserAppendToLog(window, "Measurement cancelled.");
                return DialogResult.Cancel;
            }
            if (!Set(setupCommands))
                return DialogResult.Cancel;

            string path = proc.GetCanAudioStreamIp() ? dev.Path : null;
            if (!Helper.ConnectToMic(worker, this, window, ref audioRec, path))
                return DialogResult.Cancel;

            ArcDoc.Measurements m = new ArcDoc.Measurements();
            m.Context = context;
            MeasResults taken = new MeasResults(m);
            for (int i = 0; i < measurementList.Count; i++)
            {
                MeasurementInfo mi = measurementList[i];
                UserAppendToLog(window, String.Format("Measuring {0}, {1}, position {2}...", mi.getProfile().Name, mi.getSpeaker().Name, mi.getListenerPosition()));
                if (!Set(mi.getStart()))
                    return DialogResult.Cancel;
                taken.Add(mi, Helper.CaptureCurve(audioRec));
                if (!Set(mi.getStop()))
                    return DialogResult.Cancel;
                SetProgress(window, (i + 1) * 1000 / measurementList.Count);
            }
            UserAppendToLog(window, String.Format("{0} measurements taken.", measurementList.Count));
            results = taken;
            return DialogResult.OK;
        }
        finally
        {
            if (audioRec != null)
                audioRec.Dispose();
            Helper.TrySet(worker, this, window, comm, proc.getArcModeExitCommand(), false);
            comm.Dispose();
        }
    }

    Processor proc;
    IDevice dev;
    Comm.Dev comm;
    AudioStreamer audioRec;
    IBaseWorkerWindow window;
    BackgroundWorker worker;
    List<MeasurementInfo> measurementList;
    List<Command> setupCommands;
    MeasurementContext context;
    MeasResults results;
}
