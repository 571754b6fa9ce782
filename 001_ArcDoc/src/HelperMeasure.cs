using System.Collections.Generic;
using System.ComponentModel;
using ArcApp;
using Comm;
using ProcessorLib;

/// <summary>
/// Continuous measurement, for the quick measurement.
/// </summary>
internal sealed partial class Helper
{
    /// <summary>
    /// Sets the model's chirp mode (ARC on/off, bass management, profile) and connects the
    /// microphone, then, until the worker is cancelled or a command fails: the speaker's chirp
    /// commands (meas) and one sweep through the microphone, whose curve goes to the window.
    /// The chirp is stopped (stop) at the end, also after a cancel.
    /// </summary>
    public static void MeasureContinuously(BackgroundWorker worker, IBaseWorker w, IQuickMeasurementWindow window, Dev comm,
        List<Command> meas, List<Command> stop, bool isSub, bool log, bool isTraditional, double refLevelOffset,
        ref AudioStreamer audioRec, ICorrectionFileManager correctionManager, string speakerName, string path,
        Processor proc, bool arcOn, bool bassManagementOn, Profile p)
    {
        try
        {
            if (!Set(worker, w, window, comm, proc.getArcChirpModeCommand(arcOn, bassManagementOn, p), log)
                || !ConnectToMic(worker, w, window, ref audioRec, path))
                return;
            while (!worker.CancellationPending && Set(worker, w, window, comm, meas, log))
                window.ShowCurve(CaptureCurve(audioRec), speakerName, refLevelOffset);
        }
        finally
        {
            // without the worker: a cancelled worker sends nothing
            TrySet(null, w, window, comm, stop, log);
        }
    }
}
