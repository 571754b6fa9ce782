using System;
using System.Collections.Generic;
using ProcessorLib;

namespace ARC2
{
    /// <summary>
    /// What an EQ solution does to the measurements: for each profile and speaker the response of
    /// its EQ at every sample rate (AllCorrectionCurves), the one at its highest rate
    /// (CorrectionCurves), and the measured curve with that response added (CorrectedCurves).
    /// Every dictionary stays null until GenerateCorrection fills it.
    /// </summary>
    public sealed class Correction
    {
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> correctedCurves = null;
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> correctionCurves = null;
        Dictionary<Profile, Dictionary<Speaker, Dictionary<Frequency, MeasurementCurve>>> allCorrectionCurves = null;

        public Correction()
        {
        }

        public Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> CorrectedCurves
        {
            get { return correctedCurves; }
            set { correctedCurves = value; }
        }

        public Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> CorrectionCurves
        {
            get { return correctionCurves; }
            set { correctionCurves = value; }
        }

        public Dictionary<Profile, Dictionary<Speaker, Dictionary<Frequency, MeasurementCurve>>> AllCorrectionCurves
        {
            get { return allCorrectionCurves; }
            set { allCorrectionCurves = value; }
        }

        /// <summary>
        /// The response, in dB, of eq (its linear gain times its biquads, each
        /// (A0 + A1 z^-1 + A2 z^-2) / (1 + B1 z^-1 + B2 z^-2)) at sample rate fs, on the
        /// frequencies of grid.
        /// </summary>
        public static unsafe MeasurementCurve Response(ChanEq eq, uint fs, CCurve* grid)
        {
            CCurve* c = CCurve.CreateOnGrid(grid);
            for (int i = 0; i < c->freqs.count; i++)
            {
                double w = Module1.tau * c->freqs.data[i] / fs;
                double c1 = Math.Cos(w);
                double s1 = Math.Sin(w);
                double c2 = Math.Cos(2 * w);
                double s2 = Math.Sin(2 * w);
                double db = 20.0 * Math.Log10(Math.Abs(eq.gain));
                foreach (Biquad bq in eq.biquads)
                {
                    double nr = bq.A0 + bq.A1 * c1 + bq.A2 * c2;
                    double ni = bq.A1 * s1 + bq.A2 * s2;
                    double dr = 1 + bq.B1 * c1 + bq.B2 * c2;
                    double di = bq.B1 * s1 + bq.B2 * s2;
                    db += 10.0 * Math.Log10((nr * nr + ni * ni) / (dr * dr + di * di));
                }
                c->mags.data[i] = db;
            }
            return new MeasurementCurve(c);
        }
    }
}
