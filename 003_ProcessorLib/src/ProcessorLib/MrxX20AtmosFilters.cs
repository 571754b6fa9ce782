/*
 * Holds a fixed table of cascaded biquad filter stages, two per supported sample rate, built once
 * by the static constructor. Stages are added per rate in order, then each rate's cascade is
 * rescaled so that the product of the stage DC gains is 1. Callers receive the stored stage list
 * for a rate through get, or an empty list when the speaker flag is off or the rate has no entry.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ProcessorLib
{
	/// <summary>
	/// Contains cut-off Dolby Atmos filters for all possible sample rates
	/// </summary>
	class MrxX20AtmosFilters
	{
		/// <summary>
		/// Maps each sample rate to its cascade of stages in insertion order. It is filled only in
		/// the static constructor.
		/// </summary>
		private static readonly Dictionary<Frequency, List<Biquad>> atmosFilters = new Dictionary<Frequency, List<Biquad>>();

		/// <summary>
		/// The first call for a rate creates its list. Later calls append to it, so the order of
		/// AddFreq calls is the order of the stages in the cascade.
		/// </summary>
		static void AddFreq(Frequency f, double a0, double a1, double a2, double b1, double b2)
		{
			List<Biquad> list = null;
			if (!atmosFilters.TryGetValue(f, out list))
			{
				list = new List<Biquad>();
				atmosFilters.Add(f, list);
			}

			list.Add(new Biquad(a0, a1, a2, b1, b2));
		}

		/// <summary>
		/// Gain at zero frequency, the transfer function evaluated at z = 1: the sum of the
		/// numerator coefficients over 1 + B1 + B2.
		/// </summary>
		static double dcgain(Biquad b)
		{
			return (b.A0 + b.A1 + b.A2) / (b.B1 + 1.0 + b.B2);
		}

		static double dcgain(double a0, double a1, double a2, double b1, double b2)
		{
			return (a0 + a1 + a2) / (b1 + 1.0 + b2);
		}

		/// <summary>
		/// Multiplies the DC gains of all stages, then divides the last stage's A coefficients by
		/// that product. The cascade then has an overall DC gain of 1. A rate with no entry is left
		/// alone.
		/// </summary>
		static void NormalizeFreq(Frequency f)
		{
			List<Biquad> list = null;

			if (atmosFilters.TryGetValue(f, out list))
			{
				double amp = 1.0;
				foreach (var x in list)
				{
					amp *= dcgain(x);
				}

				var bq = list[list.Count - 1];
				bq.A0 /= amp;
				bq.A1 /= amp;
				bq.A2 /= amp;
			}
		}

		static MrxX20AtmosFilters()
		{
			// 48 kHz
			AddFreq(BasicFrequency.Fs48000, 0.9495188263, -1.0842109408, 0.5415192233, -1.0564061362, 0.5224899958);
			AddFreq(BasicFrequency.Fs48000, 0.6879167214, -0.0820442113, 0.0024462455, 0.2889172385, 0.0602320585);

			// 44.1 kHz
			AddFreq(BasicFrequency.Fs44100, 0.9435036767, -0.9907897774, 0.5064111533, -0.9574367585, 0.4838624039);
			AddFreq(BasicFrequency.Fs44100, 0.6724903832, -0.1224908577, 0.0055777787, 0.2107386427, 0.0111026939);

			// 32 kHz
			AddFreq(BasicFrequency.Fs32000, 0.924056617, -0.5393241969, 0.3981350095, -0.4750548142, 0.3919133511);
			AddFreq(BasicFrequency.Fs32000, 0.7062042628, 0.1718152017, 0.0104503984, 0.5258924105, 0.0691407069);

			// 96 kHz
			AddFreq(BasicFrequency.Fs96000, 0.8222839357, -1.1773970587, 0.460912128, -1.1073516596, 0.3532414628);
			AddFreq(BasicFrequency.Fs96000, 0.990241171, -0.6240377278, 0.5173394743, -0.5902846683, 0.5413337048);

			// 88.2 kHz
			AddFreq(BasicFrequency.Fs88200, 0.9697693161, -1.5444247177, 0.7213382838, -1.5472756305, 0.7151171499);
			AddFreq(BasicFrequency.Fs88200, 0.8352794966, -0.6350291087, 0.1588933066, -0.4196463243, 0.1961417774);

			// 64 kHz
			AddFreq(BasicFrequency.Fs64000, 0.959607055, -1.3285889288, 0.6224940476, -1.3132636523, 0.6056832182);
			AddFreq(BasicFrequency.Fs64000, 0.7705290242, -0.2165621443, 0.0152165463, 0.1144269827, 0.113899465);

			// 192
			AddFreq(BasicFrequency.Fs192000, 0.8980681019, -1.5370116109, 0.6722646669, -1.5141687834, 0.5931755962);
			AddFreq(BasicFrequency.Fs192000, 1.0031053586, -1.4434432674, 0.7259556059, -1.4351466631, 0.7373575688);

			// 176.4
			AddFreq(BasicFrequency.Fs176400, 0.8901323314, -1.5009612705, 0.6494370936, -1.4745092504, 0.5660214452);
			AddFreq(BasicFrequency.Fs176400, 1.0028456607, -1.3759287888, 0.7057132206, -1.3662171888, 0.7182704813);

			// 128
			AddFreq(BasicFrequency.Fs128000, 0.82904674, -1.2857071177, 0.517278863, -1.2447080812, 0.3873246396);
			AddFreq(BasicFrequency.Fs128000, 1.0530225766, -0.6930304551, 0.1399037771, -0.6813732575, 0.2045835513);

			// Normalization must come after both stages of a rate are added, because it uses the
			// product over the whole list.
			NormalizeFreq(BasicFrequency.Fs48000);
			NormalizeFreq(BasicFrequency.Fs44100);
			NormalizeFreq(BasicFrequency.Fs32000);
			NormalizeFreq(BasicFrequency.Fs96000);
			NormalizeFreq(BasicFrequency.Fs88200);
			NormalizeFreq(BasicFrequency.Fs64000);
			NormalizeFreq(BasicFrequency.Fs192000);
			NormalizeFreq(BasicFrequency.Fs176400);
			NormalizeFreq(BasicFrequency.Fs128000);
		}

		/// <summary>
		/// The bool is marshalled as a one-byte value for interop callers. The list returned for a
		/// known rate is the stored list itself, so changing it changes what later callers get.
		/// </summary>
		public static List<Biquad> get(Frequency f, [MarshalAs(UnmanagedType.U1)]bool isDolbyAtmosSpeaker)
		{
			List<Biquad> list = null;
			if (isDolbyAtmosSpeaker)
			{
				atmosFilters.TryGetValue(f, out list);
			}

			// This covers the flag being off and also a rate missing from the table. Either way
			// the caller gets a new empty list, never null.
			if (list == null)
			{
				list = new List<Biquad>();
			}

			return list;
		}
	}
}
