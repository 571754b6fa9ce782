/*
 * Builds a channel's chain of fixed-scale biquads from an EQ's biquads followed by the extra ones,
 * then spreads the channel gain over their numerators, starting from the last biquad. Each step
 * scales a numerator by the smaller of the remaining gain and the factor that brings its largest
 * term to about 0.5607. It then divides the remaining gain by that factor and stops once the
 * remainder is near 1. Two other constructors build plain gain or unity chains without an EQ.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ProcessorLib
{
    internal class MrxX20ChanEq
    {

        public MrxX20ChanEq(ChanEq eq, List<Biquad> extraBiq, double moreGainToInclude, bool surrounds)
        {
            double remainingGain = eq.gain * moreGainToInclude;
            biquads = new List<MrxX20Biquad>(eq.biquads.Count + extraBiq.Count);
            foreach (Biquad b in eq.biquads)
                biquads.Add(new MrxX20Biquad(b));
            foreach (Biquad b in extraBiq)
                biquads.Add(new MrxX20Biquad(b));
            Debug.Assert(biquads.Count == 8, "we expect exactly 8 biquads per speaker");

            // For surrounds, a gain of 1 or more is left undistributed, and the biquads keep only
            // their fixed scaling.
            if (surrounds && remainingGain >= 1.0)
            {
                return;
            }

            int i;
            for (i = biquads.Count - 1; i >= 0; i--)
            {
                if (remainingGain <= 1.01 && remainingGain >= 0.99)
                    break;
                MrxX20Biquad bi = biquads[i];
                // Example: remainingGain 4 and a largest term of 0.25 give a factor of about
                // 2.243, leaving about 1.783. On the next biquad, with 0.25 again, the factor
                // 2.243 exceeds 1.783, so that biquad takes 1.783 and the remainder becomes 1. A
                // zero numerator gives an infinite factor, which the remaining gain then replaces.
                double factor = 0.5606766959850693 / bi.maximumNumeratorMagnitude();
                if (factor > remainingGain)
                {
                    factor = remainingGain;
                    remainingGain = remainingGain / factor;
                }
                else
                {
                    remainingGain = remainingGain / factor;
                }
                bi.multiplyNumerator(factor);
            }
        }


        public MrxX20ChanEq(ChanEq eq, List<Biquad> extraBiq)
        {
            double remainingGain = eq.gain;
            biquads = new List<MrxX20Biquad>(eq.biquads.Count + extraBiq.Count);
            foreach (Biquad b in eq.biquads)
                biquads.Add(new MrxX20Biquad(b));
            foreach (Biquad b in extraBiq)
                biquads.Add(new MrxX20Biquad(b));
            Debug.Assert(biquads.Count == 8, "we expect exactly 8 biquads per speaker");

            // Scales the first biquad's numerator by this fixed factor before any gain is spread.
            biquads[0].multiplyNumerator(0.7071067811865476);
            int i;
            for (i = biquads.Count - 1; i >= 0; i--)
            {
                MrxX20Biquad bi = biquads[i];
                double factor = 0.5606766959850693 / bi.maximumNumeratorMagnitude();
                if (factor > remainingGain)
                {
                    factor = remainingGain;
                    remainingGain = remainingGain / factor;
                }
                else
                {
                    remainingGain = remainingGain / factor;
                }
                bi.multiplyNumerator(factor);
                // There is no lower bound here: a gain below 1, for example 0.5, is put whole into
                // the last biquad, which leaves 1, and the loop ends.
                if (remainingGain <= 1.01)
                    break;
            }
        }


        /// <summary>
        /// The first biquad carries gain, and the loop's update step resets gain to 1.0 for the
        /// rest. For example, a biqCount of 3 gives gain, 1, 1. A count of zero or less leaves the
        /// list empty.
        /// </summary>
        public MrxX20ChanEq(int biqCount, double gain)
        {
            biquads = new List<MrxX20Biquad>(biqCount);
            if (0 < biqCount)
                for (int i = biqCount; ; gain = 1.0)
                {
                    biquads.Add(new MrxX20Biquad(gain));
                    i--;
                    if (i == 0)
                        break;
                }
        }


        /// <summary>
        /// Fills the chain with biqCount unity sections; a count of zero or less leaves it empty.
        /// </summary>
        public MrxX20ChanEq(int biqCount)
        {
            biquads = new List<MrxX20Biquad>(biqCount);
            if (0 < biqCount)
            {
                int i = biqCount;
                do
                {
                    biquads.Add(new MrxX20Biquad());
                    i--;
                }
                while (i != 0);
            }
        }

        public List<MrxX20Biquad> biquads;
    }
}
