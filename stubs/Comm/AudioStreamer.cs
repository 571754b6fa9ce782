using System;
using DeviceComm;

// Stand-in for the microphone / audio stream (namespace Comm): the measurement microphone, or the
// processor's own audio stream over IP when it is opened with the device's Path. Each capture is
// the sweep played through a simple room: the speaker's band-pass (second-order high-pass at
// 45 Hz and low-pass at 18 kHz), a room mode (+8 dB at 55 Hz), a dip (-6 dB at 180 Hz) and the
// 3 m path from speaker to microphone (a delay and a gain of 0.5).
namespace Comm
{
    public class AudioStreamer : IDisposable
    {
        private bool disposed;

        /// <summary>
        /// Opens the microphone (path null) or the audio stream of the listed device whose Path is
        /// path; throws CommException when that device is not there or does not answer.
        /// </summary>
        public AudioStreamer(string path)
        {
            if (path != null)
            {
                StubDevice device = DeviceList.FindByPath(path);
                if (device == null || !device.Answering)
                    throw new CommException("Could not open the audio stream", path);
            }
        }

        /// <summary>
        /// Records while the sweep plays: a buffer as long as the sweep holding what the microphone
        /// hears at samplingFrequency.
        /// </summary>
        public double[] Capture(double[] sweep, uint samplingFrequency)
        {
            if (disposed)
                throw new ObjectDisposedException("AudioStreamer");
            double fs = samplingFrequency;
            double[] x = (double[])sweep.Clone();
            Biquad(x, Pass(fs, 45.0, true));
            Biquad(x, Pass(fs, 18000.0, false));
            Biquad(x, Peak(fs, 55.0, 5.0, 8.0));
            Biquad(x, Peak(fs, 180.0, 3.0, -6.0));
            int delay = (int)(3.0 / 343.0 * fs);
            double[] y = new double[x.Length];
            for (int i = delay; i < y.Length; ++i)
                y[i] = 0.5 * x[i - delay];
            return y;
        }

        public void Dispose()
        {
            disposed = true;
        }

        // Second-order sections {b0, b1, b2, a1, a2} (a0 = 1), from the bilinear transform.
        private static double[] Pass(double fs, double f0, bool high)
        {
            double w = 2.0 * Math.PI * f0 / fs, alpha = Math.Sin(w) / (2.0 * Math.Sqrt(0.5)), c = Math.Cos(w);
            double a0 = 1.0 + alpha;
            double b1 = high ? -(1.0 + c) : 1.0 - c;
            double b0 = high ? (1.0 + c) / 2.0 : (1.0 - c) / 2.0;
            return new double[] { b0 / a0, b1 / a0, b0 / a0, -2.0 * c / a0, (1.0 - alpha) / a0 };
        }

        private static double[] Peak(double fs, double f0, double q, double gainDb)
        {
            double a = Math.Pow(10.0, gainDb / 40.0), w = 2.0 * Math.PI * f0 / fs, alpha = Math.Sin(w) / (2.0 * q), c = Math.Cos(w);
            double a0 = 1.0 + alpha / a;
            return new double[] { (1.0 + alpha * a) / a0, -2.0 * c / a0, (1.0 - alpha * a) / a0, -2.0 * c / a0, (1.0 - alpha / a) / a0 };
        }

        private static void Biquad(double[] x, double[] k)
        {
            double x1 = 0, x2 = 0, y1 = 0, y2 = 0;
            for (int i = 0; i < x.Length; ++i)
            {
                double y = k[0] * x[i] + k[1] * x1 + k[2] * x2 - k[3] * y1 - k[4] * y2;
                x2 = x1; x1 = x[i]; y2 = y1; y1 = y;
                x[i] = y;
            }
        }
    }
}
