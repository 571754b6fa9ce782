namespace ProcessorLib
{
	/// <summary>
	/// Starts the ARC sweep on the speakers in the mask (four hex digits); mask 0 stops it.
	/// </summary>
	class MrxX20SpeakerMeasCommand : CommandHelper
	{
		public MrxX20SpeakerMeasCommand(long mask, string name)
			: base(FormatHelper.Format("ARCCRP{0:X4}", mask), "ARCCRP?", mask == 0 ? "Stopping the ARC sweep" : FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", name))
		{
		}
	}

	static class MrxX20TargetCustomizationInfoExtensions
	{
		/// <summary>
		/// True when a sub is present with a crossover other than 0.
		/// </summary>
		public static bool HasSubEnabled(this TargetCustomizationInfo p)
		{
			foreach (SpeakerCombination s in new SpeakerCombination[] { BasicSpeakerCombination.Subwoofer, BasicSpeakerCombination.Subwoofer1, BasicSpeakerCombination.Subwoofer2 })
			{
				if (p.contains(s) && p.get_Crossover(s) != 0u)
					return true;
			}
			return false;
		}
	}
}
