/*
 * Builds a starting TargetCustomizationInfo from a list of speaker groups and a name. It sets room
 * gain 4.0, a maximum EQ frequency of 5000 and a crossover of 120 on every group. Each group then
 * gets the default sub or speaker settings from the two factory methods below. Its full-range flag
 * depends on whether the list holds any sub and whether the target is a soundbar.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ProcessorLib
{
    class MrxX20Helper
    {
	    public static TargetCustomizationInfo MakeDefaultCustomizationInfo(List<SpeakerCombination> spkrs, string name, [MarshalAs(UnmanagedType.U1)] bool is_soundbar)
	    {
		    TargetCustomizationInfo customizationInfo = new TargetCustomizationInfo();
		    bool hasSubs = false;
		    // This first pass only records whether any sub is present, because the full-range
		    // choice in the second loop needs that before it handles the first group.
		    foreach (SpeakerCombination current in spkrs)
		    {
			    if (current.IsSub)
			    {
				    hasSubs = true;
			    }
		    }
		    customizationInfo.RoomGain = 4.0;
		    customizationInfo.MaxEqFs = 5000u;
		    customizationInfo.Name = name;
		    foreach (SpeakerCombination current in spkrs)
		    {
			    // The default crossover is 120, the only one a soundbar takes.
			    customizationInfo.set_Crossover(current, 120u);
			    if (current.IsSub)
			    {
				    SubInfo subInfo = MrxX20Helper.GetDefaultSubInfo();
				    customizationInfo.set_SubInfo(current, subInfo);
			    }
			    else
			    {
				    SpkrInfo spkrInfo = MrxX20Helper.GetDefaultSpkrInfo();
				    customizationInfo[current] = spkrInfo;
			    }
			    if (is_soundbar)
			    {
				    // For a soundbar, every group is full range exactly when there is no sub. For
				    // example, Fronts and Center with no sub both become full range.
				    byte fullRange = (byte)(hasSubs ? 0 : 1);
				    customizationInfo.set_IsFullRange(current, fullRange != 0);
			    }
			    else
			    {
				    // Otherwise only the Fronts can be full range, and only with no sub. The match
				    // is by reference to the BasicSpeakerCombination.Fronts instance, not by
				    // Equals.
				    byte fullRange = (byte)(ReferenceEquals(current, BasicSpeakerCombination.Fronts) && !hasSubs ? 1 : 0);
				    customizationInfo.set_IsFullRange(current, fullRange != 0);
			    }
		    }
		    return customizationInfo;
	    }

	    /// <summary>
	    /// Sub defaults are 2nd order, with a high-pass and minimum sub EQ frequency of 20.
	    /// </summary>
	    public static SubInfo GetDefaultSubInfo()
	    {
		    return new SubInfo
		    {
			    Order = SubInfo.ORDER.O_2ND,
			    HpFreq = 20u,
			    MinSubEqFreq = 20u
		    };
	    }

	    /// <summary>
	    /// Speaker defaults are Q 30.0 with an AUTO high-pass order, which CheckValues later turns
	    /// into 2nd order for full-range speakers.
	    /// </summary>
	    public static SpkrInfo GetDefaultSpkrInfo()
	    {
		    return new SpkrInfo
		    {
			    Q = 30.0,
			    hpOrder = SpkrInfo.ORDER.AUTO
		    };
	    }
    }
}
