using System;

namespace ProcessorLib {
	internal class EqGen {
		/// <summary>
		/// Makes two cascaded 2nd order Butterworth lowpass filters.  Also known as "Linkwitz-Riley filter".
		/// </summary>
		/// <param name="numBiq">Total number of Biquads in the ChanEq.</param>
		/// <param name="freq">Crossover frequency in Hz.</param>
		/// <param name="fs">Sampling frequency in Hz.</param>
		/// <returns>A ChanEq with the first 2 Biquads used</returns>
		public static ChanEq MakeSubwooferLowPass_2ndOrderSquared(int numBiq, double freq, double fs) {
			if (numBiq < 2) throw new ArgumentException("Biquad count must be greater than or equal to 2");
			ChanEq retval = new ChanEq(numBiq);
			double numeratorScale, poleExponent, normFreq;
			// The butterworth Q factor is 1/sqrt(2).
			double q = 1.0 / Math.Sqrt(2.0);
			// The cutoff is normalised to the sample rate, e.g. 80 Hz at 48000 Hz gives about
			// 0.00167.
			normFreq = freq / fs;
			poleExponent = 1.0 / ((q) * 2) * -2 * Math.PI * normFreq;
			retval[0].B1 = Math.Cos(Math.Sqrt(4 - (1 / (q * q))) * (normFreq * Math.PI)) * (Math.Exp(poleExponent) * -2);
			retval[0].B2 = Math.Exp(poleExponent * 2);
			// The lowpass numerator is scaled so that the gain at DC is unity: (1+B1+B2)/4 times
			// 1, 2, 1 sums to 1+B1+B2.
			numeratorScale = (retval[0].B2 + retval[0].B1 + 1) * .25;
			retval[0].A0 = numeratorScale;
			retval[0].A1 = numeratorScale * 2;
			retval[0].A2 = numeratorScale;
			// Copy the biquad to the second cell
			retval[1].A0 = retval[0].A0;
			retval[1].A1 = retval[0].A1;
			retval[1].A2 = retval[0].A2;
			retval[1].B1 = retval[0].B1;
			retval[1].B2 = retval[0].B2;
			return retval;
		}

		public static ChanEq MakeSpeakerHighpass_2ndOrder(int numBiq, double freq, double fs) {
			if (numBiq < 1) throw new ArgumentException("Biquad count must be greater than or equal to 1");
			ChanEq retval = new ChanEq(numBiq);
			double numeratorScale, poleExponent, normFreq;
			// The butterworth Q factor is 1/sqrt(2).
			double q = 1.0 / Math.Sqrt(2.0);
			normFreq = freq / fs;
			poleExponent = 1.0 / ((q) * 2) * -2 * Math.PI * normFreq;
			retval[0].B1 = Math.Cos(Math.Sqrt(4 - (1 / (q * q))) * (normFreq * Math.PI)) * (Math.Exp(poleExponent) * -2);
			retval[0].B2 = Math.Exp(poleExponent * 2);
			// The highpass numerator, 1, -2, 1 times (1-B1+B2)/4, gives unity gain at Nyquist.
			numeratorScale = (retval[0].B2 - retval[0].B1 + 1) * .25;
			retval[0].A0 = numeratorScale;
			retval[0].A1 = numeratorScale * -2;
			retval[0].A2 = numeratorScale;
			return retval;
		}
	}
}
