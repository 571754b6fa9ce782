#region Using Directives

using ArcApp;
using Comm;
using DeviceComm;
using ProcessorLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
#endregion

class QuickMeasurementWorker : IQuickMeasurementWorker, IDisposable
{

    #region | Fields / private |

    private readonly ICorrectionFileManager correctionManager;

    private Processor proc;
    private BackgroundWorker worker;
    private IQuickMeasurementWindow window;
    private IDevice dev;
    private Comm.Dev comm;
    private AudioStreamer audioRec;
    private bool allowAutoUpdates;
    private double measuredRefLevelOffset;

    #endregion

    public QuickMeasurementWorker(ICorrectionFileManager correctionManager, bool allowAutoUpdates)
    {
        this.correctionManager = correctionManager;
        this.allowAutoUpdates = allowAutoUpdates;
    }

    #region | Methods / private |

    bool TrySet(List<ProcessorLib.Command> command)
    {
        return Helper.TrySet(worker, this, window, comm, command, false);
    }

    /// <summary>
    /// Send command to device.
    /// </summary>
    private bool SetWithLog(List<ProcessorLib.Command> command)
    {
        return Helper.Set(worker, this, window, comm, command, true);
    }

    /// <summary>
    /// Send command to device.
    /// </summary>
    private bool Set(List<ProcessorLib.Command> command)
    {
        return Helper.Set(
            worker, this, window, comm, command, false);
    }

    private bool ConnectToMic()
    {
        string path;
        // A path is passed only when the processor can stream audio over IP. Otherwise it is null.
        if (proc.GetCanAudioStreamIp()) path = comm.Device.Path;
        else path = null;

        return Helper.ConnectToMic(worker, this, window, ref audioRec, path);
    }

    /// <summary>
    /// Measure the system continuously
    /// </summary>
    /// <param name="meas">list of processor commands to get the measurement data</param>
    /// <param name="p">the profile to measure</param>
    /// <param name="s">the speaker to be measured</param>
    /// <param name="arcOn">a boolean expression indicating whether the measurement is to be taken with ARC on </param>
    /// <param name="bassManagementOn">a boolean expression indicating whether the measurement is to be taken in bass management</param>
    private void MeasureContinuously(List<ProcessorLib.Command> meas, Profile p, Speaker s, bool arcOn, bool bassManagementOn)
    {
        string path;
        if (proc.GetCanAudioStreamIp()) path = comm.Device.Path;
        else path = null;
        Helper.MeasureContinuously(
            worker, this, window, comm, meas, proc.getStopArcChirpCommand(),
            s.IsSub, false, s.IsTraditionalMeasurement, measuredRefLevelOffset, ref audioRec, correctionManager,
            s.Name, path, proc, arcOn, bassManagementOn, p);
    }

    private bool GetCurrentRefLevel()
    {
        var refLevelQuery = proc.getRefLevelQuery();
        // Processors without a reference-level query leave the offset unchanged, which is 0.0
        // until a query succeeds.
        if (refLevelQuery != null)
        {
            var commands = new List<ProcessorLib.Command>();
            commands.Add(refLevelQuery);
            // On a failed send the method returns false before parsing, and the stored offset is
            // kept.
            if (!Set(commands)) return false;

            // The reply is parsed with the invariant culture, so "-12.5" reads as -12.5 even on a
            // Windows locale that uses a comma decimal separator. A reply that is not a number
            // throws FormatException.
            measuredRefLevelOffset = Double.Parse(refLevelQuery.result(), 
                System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture);
        }
        return true;
    }

    private void CleanResources()
    {
        if (comm != null)
        {
            comm.Dispose();
            // Nulling each field makes a repeated call do nothing for that resource.
            comm = null;
        }
        if (audioRec != null)
        {
            audioRec.Dispose();
            audioRec = null;
        }
    }
    #endregion

    #region | Base class overrides |

    /// <summary>
    /// Returns the caption of the window.
    /// </summary>
    public override string Caption
    {
        get
        {
            return "Quick Measure";
        }
    }


    /// <summary>
    /// Makes a connection with a control device in order to gain the hardware or software
    /// information necessary for the measurement application.
    /// </summary>
    /// <param name="wind"> a parent window used to display the connection in progress dialog.</param>
    /// <returns>
    /// OK when connected, or Cancel if the connection dialog has been cancelled.
    /// </returns>
    public override DialogResult Connect(IWin32Window wind, ref List<Profile> profileList, ref List<Speaker> spkrList, ref bool canMeasureWithArcOn, ref bool canMeasureWithBassManagementOn)
    {
        bool canSubMeasure;
        EqCaps caps;
        string model = null;
        window = (IQuickMeasurementWindow)wind;
        // Any result other than OK from the prompt ends the connection attempt as Cancel, before
        // caps are read.
        if (DialogResult.OK != Module1.ShowFirmwareUpdatePrompt(allowAutoUpdates, wind, ref proc, ref dev, ref model)) return DialogResult.Cancel;
        try
        {
            comm = new Comm.Dev(dev);
        }
        catch (CommException ex)
        {
            MessageBox(window, string.Format("Could not connect to target device: {0}\r\n{1}\r\n{2}", dev.Name, ex.Message, ex.Details), Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return DialogResult.Cancel;
        }
        caps = proc.getCaps();
        canMeasureWithArcOn = caps.canMeasureWithArcOn;
        canSubMeasure = caps.canMeasureWithBassManagementOn;
        canMeasureWithBassManagementOn = canSubMeasure;
        // Profiles are returned only when bass-management measurement is possible. Callers must
        // accept a null profile list.
        if (canSubMeasure)
        {
            profileList = caps.profiles;
        }
        else
        {
            profileList = null;
        }
        spkrList = caps.speakers;
        return DialogResult.OK;
    }

    /// <summary>
    /// Exit ARC mode then disconnet from the device.
    /// </summary>
    public override void Disconnect(IBaseWorkerWindow wind, BackgroundWorker bw, DoWorkEventArgs args)
    {
        worker = bw;
        if (comm != null)
        {
            // TrySet is used here so that a failed exit command does not stop the device from
            // being disconnected.
            if (proc != null) TrySet(proc.getArcModeExitCommand());
        }

        if (dev != null) dev.disconnect();

        // Clearing these means a later Disconnect sends no exit command.
        comm = null;
        dev = null;
        proc = null;

        correctionManager.reset();
    }

    /// <summary>
    /// Enters ARC mode, reads the reference level and connects the microphone, then measures
    /// speaker s until bw is cancelled.
    /// </summary>
    public override void Measure(IBaseWorkerWindow wind, BackgroundWorker bw, DoWorkEventArgs args, Profile p, Speaker s, bool arcOn, bool bassManagementOn)
    {
        worker = bw;
        if (SetWithLog(proc.getArcModeEnterCommand(true)) && GetCurrentRefLevel() && ConnectToMic())
            MeasureContinuously(proc.getArcChirpCommand(s), p, s, arcOn, bassManagementOn);
    }

    /// <summary>
    /// Dummy overriding for compatibility.
    /// </summary>
    public override DialogResult InitialSetup(IWin32Window window)
    {
        return DialogResult.OK;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                // The correction manager is disposed in finally, so it is released even if cleanup
                // throws.
                CleanResources();
            }
            finally
            {
                correctionManager.Dispose();
            }
        }
        else
        {
            CleanResources();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
