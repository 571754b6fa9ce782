/*
 * Holds one biquad's five coefficients in a fixed scale: numerator terms A0–A2 times 0.25, and
 * feedback terms B1 and B2 times -0.5. The indexer turns each coefficient into a 32-bit integer.
 * The other constructors build gain-only or unity sections, and the numerator helpers let a caller
 * move gain into a section.
 */
using System;
using System.Runtime.CompilerServices;

namespace ProcessorLib
{
    internal class MrxX20Biquad
    {

        [IndexerName("ic")]
        public int this[int indx]
        {
            get
            {
                // Multiplies by int.MaxValue and truncates; for example, a coefficient of 0.25
                // gives (int)536870911.75 = 536870911.
                return (int)(coefficients[indx] * 2147483647.0);
            }
        }


        public MrxX20Biquad(Biquad b)
        {
            coefficients[0] = b.A0 * 0.25;
            coefficients[1] = b.A1 * 0.25;
            coefficients[2] = b.A2 * 0.25;
            coefficients[3] = b.B1 * -0.5;
            coefficients[4] = b.B2 * -0.5;
        }


        /// <summary>
        /// Only the first numerator term carries gain, so this section just scales its input by
        /// gain, stored as gain * 0.25.
        /// </summary>
        public MrxX20Biquad(double gain)
        {
            coefficients[0] = gain * 0.25;
            coefficients[1] = 0.0;
            coefficients[2] = 0.0;
            coefficients[3] = 0.0;
            coefficients[4] = 0.0;
        }


        public MrxX20Biquad()
        {
            coefficients[0] = 0.25;
            coefficients[1] = 0.0;
            coefficients[2] = 0.0;
            coefficients[3] = 0.0;
            coefficients[4] = 0.0;
        }

        public double maximumNumeratorMagnitude()
        {
            return Math.Max(
              Math.Max(Math.Abs(coefficients[0]), Math.Abs(coefficients[1])),
              Math.Abs(coefficients[2])
          );
        }

        public void multiplyNumerator(double factor)
        {
            coefficients[0] *= factor;
            coefficients[1] *= factor;
            coefficients[2] *= factor;
        }

        public double[] coefficients = new double[CoefficientCount];
        /// <summary>
        /// Static initializers run before any instance is built, so every coefficients array has
        /// length 5.
        /// </summary>
        public static int CoefficientCount = 5;
    }
}
