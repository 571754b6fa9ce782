/*
 * Defines numeric codes for model types, amplifier assignments, height speaker placements, level
 * modes and subwoofer modes, plus a struct for subwoofer order and frequency settings. Most
 * members carry explicit values, so each member's integer stays fixed no matter where it is
 * declared.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CGraph;

namespace ProcessorLib
{
	#region internal and private

	internal enum X20ModelType
	{
		MRX520	= 0,
		MRX720	= 1,
		MRX1120	= 2,
		AVM60	= 3,
		STR		= 4,
	}

	internal enum X20BackAmpSelection
	{
		MainBack	= 0,
		Zone2		= 1,
		Height1		= 2,
        NA = 3
	}

	/// <summary>
	/// Declaration order differs from numeric order here: Zone2 is 1 and NA is 2.
	/// </summary>
	internal enum X20Height2AmpSelection
	{
        Height2     = 0,
        NA          = 2,
		Zone2		= 1,
   	}

	/// <summary>
	/// Members count up from FirstValid. MiddleOnWall_removed still holds 5, so every later member
	/// keeps its number. LastValid is an alias of NA (10), so the range FirstValid..LastValid
	/// covers 0 to 10 and includes Off and NA.
	/// </summary>
	internal enum X20Height1Selection
	{
		FirstValid				= 0,
		FrontInCeiling			= FirstValid + 0,
	    FrontDolby				= FirstValid + 1,
		FrontOnWall				= FirstValid + 2,
		MiddleInCeiling			= FirstValid + 3,
	    MiddleDolby				= FirstValid + 4,
		MiddleOnWall_removed	= FirstValid + 5,
		BackInCeiling			= FirstValid + 6,
	    BackDolby				= FirstValid + 7,
		BackOnWall				= FirstValid + 8,
		Off						= FirstValid + 9,
        NA = FirstValid + 10,
		LastValid               = NA,
	}

	/// <summary>
	/// Follows the same pattern over 0 to 7. Because this list starts at the middle positions, a
	/// shared name has a different number in each enum: BackInCeiling is 6 in X20Height1Selection
	/// but 3 here.
	/// </summary>
	internal enum X20Height2Selection
	{
		FirstValid				= 0,
		MiddleInCeiling			= FirstValid + 0,
	    MiddleDolby				= FirstValid + 1,
		MiddleOnWall_removed	= FirstValid + 2,
		BackInCeiling			= FirstValid + 3,
	    BackDolby				= FirstValid + 4,
		BackOnWall				= FirstValid + 5,
		Off						= FirstValid + 6,
		NA                      = FirstValid + 7,
		LastValid               = NA,
	}

    public enum LEVEL_MODES
	{
        PARTIAL = 0,
        FULL = PARTIAL + 1,
        LEVEL_BALANCE = FULL + 1
    }

	/// <summary>
	/// Implicit numbering gives OneSub 0, TwoSub 1 and TwoSubStereo 2.
	/// </summary>
	internal enum StrSubModeSelection
    	{
        	OneSub = 0,
        	TwoSub, TwoSubStereo
    	}

    public struct SubInfo
    {
        /// <summary>
        /// AUTO is 0 and FLAT is 1, so each O_nTH equals n + 1 (O_1ST is 2, O_16TH is 17). LAST is
        /// 18, one past the final order.
        /// </summary>
        public enum ORDER : uint
        {
            AUTO = 0,
            FLAT = AUTO + 1,
            O_1ST = FLAT + 1,
            O_2ND = O_1ST + 1,
            O_3RD = O_2ND + 1,
            O_4TH = O_3RD + 1,
            O_5TH = O_4TH + 1,
            O_6TH = O_5TH + 1,
            O_7TH = O_6TH + 1,
            O_8TH = O_7TH + 1,
            O_9TH = O_8TH + 1,
            O_10TH = O_9TH + 1,
            O_11TH = O_10TH + 1,
            O_12TH = O_11TH + 1,
            O_13TH = O_12TH + 1,
            O_14TH = O_13TH + 1,
            O_15TH = O_14TH + 1,
            O_16TH = O_15TH + 1,
            LAST = O_16TH + 1,
        }

        public ORDER Order;
        public UInt32 HpFreq;
        public UInt32 MinSubEqFreq;
    }

    #endregion
}
