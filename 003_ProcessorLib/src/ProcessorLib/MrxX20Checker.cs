/*
 * Works out which of three controls (combo, check and order) are enabled for a speaker group, and
 * brings a customization's stored values into line with the same rules. EnabledState only reads
 * the customization and writes its answer through three bool pointers. CheckValues changes the
 * customization in place. Both follow the same rules: Fronts follow whether a sub is enabled,
 * Backs depend on Surrounds being present with a nonzero crossover, and a high-pass order only
 * counts for full-range speakers.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ProcessorLib
{
    static class MrxX20Checker
    {

	    [return: MarshalAs(UnmanagedType.U1)]
	    public unsafe static bool EnabledState(TargetCustomizationInfo p, SpeakerCombination s, bool* comboEnable, bool* checkEnable, bool* orderEnable)
	    {
		    // A group missing from the customization gets all three flags cleared and a false
		    // return, so callers can tell "absent" apart from "present but disabled".
		    if (!p.contains(s))
		    {
			    *(sbyte*)comboEnable = 0;
			    *(sbyte*)checkEnable = 0;
			    *(sbyte*)orderEnable = 0;
			    return false;
		    }
		    if (BasicSpeakerCombination.Fronts.Equals(s))
		    {
			    *(sbyte*)comboEnable = 1;
			    *checkEnable = p.HasSubEnabled();
		    }
		    else if (BasicSpeakerCombination.Backs.Equals(s))
		    {
			    // This is the same Surrounds test that CheckValues uses to decide when to zero the
			    // Backs crossover.
			    bool backsEnabled = p.contains(BasicSpeakerCombination.Surrounds) && p.get_Crossover(BasicSpeakerCombination.Surrounds) != 0u;
			    *comboEnable = backsEnabled;
			    *checkEnable = backsEnabled;
		    }
		    else
		    {
			    *(sbyte*)comboEnable = 1;
			    *(sbyte*)checkEnable = 1;
		    }
		    // Subwoofer groups never get an order choice; any other group gets one only while it
		    // is full range.
		    if (s.IsSub)
		    {
			    *(sbyte*)orderEnable = 0;
		    }
		    else
		    {
			    *orderEnable = p.get_IsFullRange(s);
		    }
		    return true;
	    }

	    public static void CheckValues(TargetCustomizationInfo p, List<SpeakerCombination> spkrList)
	    {
		    // With no sub enabled, the fronts are forced to full range.
		    if (p.contains(BasicSpeakerCombination.Fronts) && !p.HasSubEnabled())
		    {
			    p.set_IsFullRange(BasicSpeakerCombination.Fronts, true);
		    }
		    // When the Backs cannot be used, their crossover is set to 0, matching the disabled
		    // state EnabledState reports for them.
		    if (p.contains(BasicSpeakerCombination.Backs) && (!p.contains(BasicSpeakerCombination.Surrounds) || p.get_Crossover(BasicSpeakerCombination.Surrounds) == 0u))
		    {
			    p.set_Crossover(BasicSpeakerCombination.Backs, 0u);
		    }
		    foreach (SpeakerCombination current in spkrList)
		    {
			    if (p.contains(current))
			    {
				    if (!current.IsSub)
				    {
					    SpkrInfo info = p[current];
					    // A full-range speaker left at AUTO gets 2nd order, and a speaker that is
					    // not full range goes back to AUTO. The changed info is written back
					    // through the indexer each time.
					    if (p.get_IsFullRange(current) && info.hpOrder == (SpkrInfo.ORDER.AUTO))
					    {
						    info.hpOrder = SpkrInfo.ORDER.O_2ND;
						    p[current] = info;
					    }
					    else if (!p.get_IsFullRange(current) && info.hpOrder != (SpkrInfo.ORDER.AUTO))
					    {
						    info.hpOrder = SpkrInfo.ORDER.AUTO;
						    p[current] = info;
					    }
				    }
			    }
		    }
	    }
    }
}
