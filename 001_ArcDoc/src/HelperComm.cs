using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ArcApp;
using Comm;
using DeviceComm;
using ProcessorLib;

/// <summary>
/// Sending commands to the processor and connecting to the microphone, for every worker.
/// </summary>
internal sealed partial class Helper
{
    /// <summary>How often one command is asked or sent again before it counts as failed.</summary>
    const int MaxTries = 10;

    /// <summary>
    /// Sends each command (its setter, or its getter when it has none) and follows isRespOk:
    /// RETRY asks again, RESEND sends again, FAIL stops, OK goes on. A command with no getter is
    /// set-only: its reply is not checked. A failure is reported to the user.
    /// </summary>
    public static bool Set(BackgroundWorker worker, IBaseWorker w, IBaseWorkerWindow window, Dev comm, List<Command> commands, bool log)
    {
        return Send(worker, w, window, comm, commands, log, true);
    }

    public static bool Set(BackgroundWorker worker, IBaseWorker w, IBaseWorkerWindow window, Dev comm, Command command, bool log)
    {
        return Send(worker, w, window, comm, new List<Command> { command }, log, true);
    }

    /// <summary>Best effort: like Set, but a failure is not reported.</summary>
    public static bool TrySet(BackgroundWorker worker, IBaseWorker w, IBaseWorkerWindow window, Dev comm, List<Command> commands, bool log)
    {
        return Send(worker, w, window, comm, commands, log, false);
    }

    public static bool TrySet(BackgroundWorker worker, IBaseWorker w, IBaseWorkerWindow window, Dev comm, Command command, bool log)
    {
        return Send(worker, w, window, comm, new List<Command> { command }, log, false);
    }

    static bool Send(BackgroundWorker worker, IBaseWorker w, IBaseWorkerWindow window, Dev comm, List<Command> commands, bool log, bool report)
    {
        if (commands == null)
            return true;
        foreach (Command command in commands)
        {
            if (worker != null && worker.WorkerSupportsCancellation && worker.CancellationPending)
                return false;
            string error = SendOne(comm, command);
            if (log && window != null && !string.IsNullOrEmpty(command.userDescription()))
                window.AppendToLog(command.userDescription());
            if (error != null)
            {
                string msg = string.Format("Command failed: {0}\r\n{1}", command.userDescription() ?? command.setter() ?? command.getter(), error);
                if (window != null)
                {
                    window.AppendToLog(msg);
                    if (report)
                        window.ShowMessage(msg, "Room Correction 2", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }
        }
        return true;
    }

    /// <summary>Sends one command; null when it went through, else why not.</summary>
    static string SendOne(Dev comm, Command command)
    {
        string set = command.setter();
        string get = command.getter();
        if (set == null && get == null)
            return null;
        try
        {
            string reply = comm.Send(set ?? get);
            if (get == null)
                return null;
            for (int tries = 1; ; ++tries)
            {
                Command.Result r = reply == null ? Command.Result.RETRY : command.isRespOk(reply);
                if (r == Command.Result.OK)
                    return null;
                if (r == Command.Result.FAIL || tries >= MaxTries)
                {
                    if (get == "<GET_IGNORE_FAILURE>")
                        return null;
                    return reply == null ? "No reply from the device" : "Unexpected reply: " + reply;
                }
                reply = comm.Send(r == Command.Result.RESEND ? (set ?? get) : get);
            }
        }
        catch (CommException ex)
        {
            return ex.Message + " " + ex.Details;
        }
    }

    /// <summary>Connects to the microphone (or, with a path, the device's audio stream).</summary>
    public static bool ConnectToMic(BackgroundWorker worker, IBaseWorker w, IBaseWorkerWindow window, ref AudioStreamer audioRec, string path)
    {
        try
        {
            if (audioRec == null)
                audioRec = new AudioStreamer(path);
            return true;
        }
        catch (CommException ex)
        {
            string msg = string.Format("Could not connect to the microphone: {0}\r\n{1}", ex.Message, ex.Details);
            if (window != null)
                window.ShowMessage(msg, "Room Correction 2", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
    }

    /// <summary>Sample rate of the measurement sweep, in Hz.</summary>
    const uint SweepFs = 48000;

    /// <summary>The measurement sweep: a log sweep from 10 Hz to SweepFs / 2, 2^16 samples.</summary>
    static readonly double[] Sweep = MakeSweep();

    /// <summary>The sweep's power spectrum, |X|^2 per bin, made once.</summary>
    static readonly double[] SweepPower = PowerSpectrum(Sweep);

    static double[] MakeSweep()
    {
        const int n = 1 << 16;
        double[] sweep = new double[n];
        double f0 = 10.0, f1 = SweepFs / 2.0, T = (double)n / SweepFs, k = Math.Log(f1 / f0);
        for (int i = 0; i < n; i++)
            sweep[i] = Math.Sin(2.0 * Math.PI * f0 * T / k * (Math.Exp(k * i / n) - 1.0));
        return sweep;
    }

    /// <summary>|X|^2 of the signal's bins 0 .. n / 2.</summary>
    static double[] PowerSpectrum(double[] signal)
    {
        double[] re = (double[])signal.Clone(), im = new double[signal.Length];
        Fft(re, im);
        double[] power = new double[signal.Length / 2 + 1];
        for (int i = 0; i < power.Length; i++)
            power[i] = re[i] * re[i] + im[i] * im[i];
        return power;
    }

    /// <summary>
    /// One sweep through the microphone while the device plays it: the captured signal's spectrum
    /// divided by the sweep's gives the room's magnitude response, which becomes a curve.
    /// </summary>
    public static unsafe MeasurementCurve CaptureCurve(AudioStreamer audioRec)
    {
        double[] heard = PowerSpectrum(audioRec.Capture(Sweep, SweepFs));
        double[] mag = new double[heard.Length];
        for (int i = 0; i < mag.Length; i++)
            mag[i] = Math.Sqrt(heard[i] / Math.Max(SweepPower[i], 1e-12));
        fixed (double* data = mag)
        {
            std.NativeBuffer buf;
            buf.data = data;
            buf.count = mag.Length;
            buf.sampleRate = SweepFs;
            return new MeasurementCurve(&buf);
        }
    }

    /// <summary>In-place radix-2 FFT; the length is a power of two.</summary>
    static void Fft(double[] re, double[] im)
    {
        int n = re.Length;
        for (int i = 1, j = 0; i < n; i++)
        {
            int bit = n >> 1;
            for (; (j & bit) != 0; bit >>= 1)
                j ^= bit;
            j ^= bit;
            if (i < j)
            {
                double t = re[i]; re[i] = re[j]; re[j] = t;
                t = im[i]; im[i] = im[j]; im[j] = t;
            }
        }
        for (int len = 2; len <= n; len <<= 1)
        {
            double a = -2.0 * Math.PI / len;
            for (int i = 0; i < n; i += len)
                for (int j = 0; j < len / 2; j++)
                {
                    double wr = Math.Cos(a * j), wi = Math.Sin(a * j);
                    int u = i + j, v = i + j + len / 2;
                    double tr = re[v] * wr - im[v] * wi, ti = re[v] * wi + im[v] * wr;
                    re[v] = re[u] - tr; im[v] = im[u] - ti;
                    re[u] += tr; im[u] += ti;
                }
        }
    }
}
