/*
 * Holds the measurement setup for a model and its profiles, fills in defaults by model type and
 * corrects conflicting selections. MrxX20MeasInfo keeps one MrxX20ProfileMeasInfo per profile plus
 * a map of which profile each one copies. Its check() first fixes the amp and height selections,
 * then passes the corrected heights to each profile's check and shortens copy chains. The ToString
 * overloads give display text for the selection enums.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ProcessorLib
{
	class MrxX20ProfileMeasInfo
	{
		public bool center, surrounds, backs, heights1, heights2, subwoofer;
		public StrSubModeSelection sub_mode;
		public uint numberOfPositions;
		/// <summary>
		/// Every speaker group the model has is measured by default, from five positions.
		/// </summary>
		public MrxX20ProfileMeasInfo(X20ModelType type)
		{
			// MRX520 and STR drop backs and both heights, and STR also drops center and surrounds;
			// subwoofer starts on.
			bool full = type != X20ModelType.MRX520 && type != X20ModelType.STR;
			center = surrounds = type != X20ModelType.STR;
			backs = heights1 = heights2 = full;
			subwoofer = true;
			sub_mode = StrSubModeSelection.OneSub;
			numberOfPositions = 5;
		}
		/// <summary>
		/// Makes the flags agree with the height selections, and clamps the position count to
		/// 5..10, so 3 becomes 5 and 12 becomes 10.
		/// </summary>
		public void check(X20Height1Selection height1Selection, X20Height2Selection height2Selection)
		{
			if(!surrounds) backs = false;
			if(height1Selection == X20Height1Selection.Off || height1Selection == X20Height1Selection.NA) heights1 = false;
			// Second heights require first heights.
			if(!heights1 || height2Selection == X20Height2Selection.Off || height2Selection == X20Height2Selection.NA) heights2 = false;
			if(numberOfPositions < 5) numberOfPositions = 5;
			if(numberOfPositions > 10) numberOfPositions = 10;
		}
		/// <summary>
		/// Copies into this existing instance, so set_PF changes the stored object instead of
		/// replacing it.
		/// </summary>
		public void op_Assign(MrxX20ProfileMeasInfo o)
		{
			center = o.center;
			surrounds = o.surrounds;
			backs = o.backs;
			heights1 = o.heights1;
			heights2 = o.heights2;
			subwoofer = o.subwoofer;
			sub_mode = o.sub_mode;
			numberOfPositions = o.numberOfPositions;
		}
	};

	class MrxX20MeasInfo
	{
		private List<Profile> profiles;
		public readonly Dictionary<Profile, MrxX20ProfileMeasInfo> pfs;
		/// <summary>
		/// Maps each profile to the profile it copies, or to null when it has its own settings.
		/// </summary>
		public readonly Dictionary<Profile, Profile> sameAsPfs;
		public X20BackAmpSelection backAmpSelection;
		public X20Height2AmpSelection height2AmpSelection;
		public X20Height1Selection height1Selection;
		public X20Height2Selection height2Selection;
		public X20ModelType type;
		public MrxX20ProfileMeasInfo get_PF(Profile indx)// PROPERTY
		{
			return pfs[indx];
		}
		public void set_PF(Profile indx, MrxX20ProfileMeasInfo val) // PROPERTY SET
		{
			pfs[indx].op_Assign(val);
		}
		[System.Runtime.CompilerServices.IndexerName("SameAsPf")]
		public Profile this[Profile indx]
		{
			get { return sameAsPfs[indx]; }
			set { sameAsPfs[indx] = value; }
		}
		public MrxX20MeasInfo(X20ModelType type, List<Profile> profiles)
		{
			this.profiles = profiles;
			pfs = new Dictionary<Profile, MrxX20ProfileMeasInfo>();
			sameAsPfs = new Dictionary<Profile, Profile>();
			// Back amp is NA for MRX520, AVM60 and STR; only MRX1120 gets a height 2 amp; MRX520
			// and STR have no heights.
			switch(type)
			{
			case X20ModelType.MRX520:
			case X20ModelType.AVM60:
			case X20ModelType.STR: backAmpSelection = X20BackAmpSelection.NA; break;
			default: backAmpSelection = X20BackAmpSelection.MainBack; break;
			}
			height2AmpSelection = type == X20ModelType.MRX1120 ? X20Height2AmpSelection.Height2 : X20Height2AmpSelection.NA;
			switch(type)
			{
			case X20ModelType.MRX520:
			case X20ModelType.STR: height1Selection = X20Height1Selection.NA; break;
			default: height1Selection = X20Height1Selection.FrontInCeiling; break;
			}
			switch(type)
			{
			case X20ModelType.MRX520:
			case X20ModelType.STR: height2Selection = X20Height2Selection.NA; break;
			default: height2Selection = X20Height2Selection.BackInCeiling; break;
			}
			this.type = type;
			Profile first = null;
			// The first profile maps to null and each later one to the first profile.
			foreach(Profile indx in profiles)
			{
				pfs.Add(indx, new MrxX20ProfileMeasInfo(type));
				sameAsPfs.Add(indx, first);
				if(first == null) first = indx;
			}
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool check(ref X20Height1Selection height1Selection, ref X20Height2Selection height2Selection)
		{
			bool ok = true;
			if(height1Selection < X20Height1Selection.FrontInCeiling || height1Selection > X20Height1Selection.NA)
			{
				height1Selection = X20Height1Selection.Off;
				ok = false;
			}
			if(height2Selection < X20Height2Selection.MiddleInCeiling || height2Selection > X20Height2Selection.NA)
			{
				height2Selection = X20Height2Selection.Off;
				ok = false;
			}
			else if(height2Selection != X20Height2Selection.Off && height1Selection == X20Height1Selection.Off)
			{
				// Height 2 needs height 1 on; this test runs only when height2 passed the range
				// check.
				height2Selection = X20Height2Selection.Off;
				ok = false;
			}
			// Two middle heights cannot coexist, and a back height 1 leaves no place for height 2;
			// both cases turn height 2 off.
			if((height1Selection == X20Height1Selection.MiddleInCeiling || height1Selection == X20Height1Selection.MiddleDolby)
				&& (height2Selection == X20Height2Selection.MiddleInCeiling || height2Selection == X20Height2Selection.MiddleDolby))
			{
				height2Selection = X20Height2Selection.Off;
				ok = false;
			}
			if((height1Selection == X20Height1Selection.BackInCeiling || height1Selection == X20Height1Selection.BackDolby || height1Selection == X20Height1Selection.BackOnWall)
				&& height2Selection != X20Height2Selection.Off)
			{
				height2Selection = X20Height2Selection.Off;
				ok = false;
			}
			return ok;
		}
		public void check()
		{
			// On MRX1120 the back amp and the height 2 amp cannot both be Zone 2.
			if(backAmpSelection == X20BackAmpSelection.Zone2 && height2AmpSelection == X20Height2AmpSelection.Zone2 && type == X20ModelType.MRX1120)
				height2AmpSelection = X20Height2AmpSelection.Height2;
			// Heights are fixed first because each profile check reads them.
			check(ref height1Selection, ref height2Selection);
			foreach(Profile indx in profiles)
			{
				pfs[indx].check(height1Selection, height2Selection);
				Profile same = sameAsPfs[indx];
				// A profile copying one that itself copies another is repointed to the first
				// profile, so copy chains are at most one step.
				if(same != null && sameAsPfs[same] != null) sameAsPfs[indx] = profiles[0];
			}
		}
		/// <summary>
		/// Any value without a case throws ArgumentOutOfRangeException.
		/// </summary>
		public static string ToString(StrSubModeSelection sub_mode_selection)
		{
			switch(sub_mode_selection)
			{
			case StrSubModeSelection.OneSub: return "One Sub";
			case StrSubModeSelection.TwoSub: return "Two Mono";
			case StrSubModeSelection.TwoSubStereo: return "Two Stereo";
			default: throw new ArgumentOutOfRangeException("Invalid sub mode selection");
			}
		}
		public static string ToString(X20Height2Selection height2Selection)
		{
			switch(height2Selection)
			{
			case X20Height2Selection.MiddleInCeiling: return "Middle In-Ceiling";
			case X20Height2Selection.MiddleDolby: return "Middle Dolby";
			// The removed value shows as Error instead of throwing.
			case X20Height2Selection.MiddleOnWall_removed: return "Error";
			case X20Height2Selection.BackInCeiling: return "Back In-Ceiling";
			case X20Height2Selection.BackDolby: return "Back Dolby";
			case X20Height2Selection.BackOnWall: return "Back On-Wall";
			case X20Height2Selection.Off: return "Off";
			case X20Height2Selection.NA: return "Not Available";
			default: throw new ArgumentOutOfRangeException("Invalid height 2 selection");
			}
		}
		public static string ToString(X20Height1Selection height1Selection)
		{
			switch(height1Selection)
			{
			case X20Height1Selection.FrontInCeiling: return "Front In-Ceiling";
			case X20Height1Selection.FrontDolby: return "Front Dolby";
			case X20Height1Selection.FrontOnWall: return "Front On-Wall";
			case X20Height1Selection.MiddleInCeiling: return "Middle In-Ceiling";
			case X20Height1Selection.MiddleDolby: return "Middle Dolby";
			case X20Height1Selection.MiddleOnWall_removed: return "Error";
			case X20Height1Selection.BackInCeiling: return "Back In-Ceiling";
			case X20Height1Selection.BackDolby: return "Back Dolby";
			case X20Height1Selection.BackOnWall: return "Back On-Wall";
			case X20Height1Selection.Off: return "Off";
			case X20Height1Selection.NA: return "Not Available";
			default: throw new ArgumentOutOfRangeException("Invalid height 1 selection");
			}
		}
		public static string ToString(X20Height2AmpSelection height2AmpSelection)
		{
			switch(height2AmpSelection)
			{
			case X20Height2AmpSelection.Height2: return "Height 2";
			case X20Height2AmpSelection.Zone2: return "Zone 2";
			case X20Height2AmpSelection.NA: return "Not Available";
			default: throw new ArgumentOutOfRangeException("Invalid height 2 amp selection");
			}
		}
		public static string ToString(X20BackAmpSelection backAmpSelection)
		{
			switch(backAmpSelection)
			{
			case X20BackAmpSelection.MainBack: return "Main Back";
			case X20BackAmpSelection.Zone2: return "Zone 2";
			case X20BackAmpSelection.Height1: return "Height 1";
			case X20BackAmpSelection.NA: return "Not Available";
			default: throw new ArgumentOutOfRangeException("Invalid back amp selection");
			}
		}

	}
}
