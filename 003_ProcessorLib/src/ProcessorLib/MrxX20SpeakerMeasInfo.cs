/*
 * Describes one speaker sweep: its start commands, a stop command shared by all instances, the
 * listener position, the speaker and the profile. FromMrxX20MeasInfo expands a whole measurement
 * description into an ordered list of these, looping over profiles, then listener positions, then
 * speakers. It also appends setup commands for any amp and height selections that are not NA.
 * Static tables, filled in the static constructor, map speakers, groups and profiles to numbers
 * and speakers to bit masks.
 */
using System.Collections.Generic;

namespace ProcessorLib
{
    partial class MrxX20SpeakerMeasInfo : MeasurementInfo
    {
	    /// <summary>
	    /// Returns the list built in the constructor itself, so every caller shares that one list.
	    /// </summary>
	    public override List<Command> getStart()
	    {
		    return start;
	    }

	    /// <summary>
	    /// Each call wraps the shared static stop command in a new one-element list.
	    /// </summary>
	    public override List<Command> getStop()
	    {
		    List<Command> stopv = new List<Command>();
		    stopv.Add(stop);
		    return stopv;
	    }

	    public override uint getListenerPosition()
	    {
		    return posn;
	    }

	    public override Speaker getSpeaker()
	    {
		    return spkr;
	    }

	    public override Profile getProfile()
	    {
		    return profile;
	    }

	    internal MrxX20SpeakerMeasInfo(BasicSpeaker s, BasicProfile p, uint listener, Processor target)
	    {
		    // The start commands are fetched from the target once, when the object is built, so
		    // the target must already be usable at this point.
		    this.start = startCommands(s, p, listener, target);
		    this.posn = listener;
		    this.spkr = s;
		    this.profile = p;
	    }

	    /// <summary>
	    /// The sweep for the speaker, as the model sends it.
	    /// </summary>
	    private static List<Command> startCommands(BasicSpeaker s, BasicProfile p, uint listener, Processor target)
	    {
		    // The sweep depends only on the speaker, through the target processor's
		    // getArcChirpCommand.
		    return target.getArcChirpCommand(s);
	    }

        #region conversion
	    public static List<MeasurementInfo> FromMrxX20MeasInfo(MrxX20MeasInfo info, ref List<Command> setupCommands, Processor proc)
	    {
		    List<MeasurementInfo> output = null;
		    output = new List<MeasurementInfo>();
            #region add profiles
		    // Config1 is always expanded. Config2 to Config4 are expanded only when info's indexer
		    // returns null for them.
		    AddProfile(info.get_PF(BasicProfile.Config1), BasicProfile.Config1, ref output, proc);
		    if (info[BasicProfile.Config2] == null)
		    {
			    AddProfile(info.get_PF(BasicProfile.Config2), BasicProfile.Config2, ref output, proc);
		    }
		    if (info[BasicProfile.Config3] == null)
		    {
			    AddProfile(info.get_PF(BasicProfile.Config3), BasicProfile.Config3, ref output, proc);
		    }
		    if (info[BasicProfile.Config4] == null)
		    {
			    AddProfile(info.get_PF(BasicProfile.Config4), BasicProfile.Config4, ref output, proc);
		    }
            #endregion

		    // A null list is replaced with a new one, which the caller receives through ref; an
		    // existing list is appended to.
		    if (setupCommands == null)
		    {
			    setupCommands = new List<Command>();
		    }
            #region amp and speakers
		    // Setup commands are added in this order: back amp, height 2 amp, height 1, height 2.
		    // A selection of NA adds nothing.
		    X20BackAmpSelection backAmpSelection2 = info.backAmpSelection;
		    if (backAmpSelection2 != X20BackAmpSelection.NA)
		    {
			    setupCommands.Add(MrxX20Command(backAmpSelection2));
		    }
		    X20Height2AmpSelection height2AmpSelection2 = info.height2AmpSelection;
		    if (height2AmpSelection2 != X20Height2AmpSelection.NA)
		    {
			    setupCommands.Add(MrxX20Command(height2AmpSelection2));
		    }
		    X20Height1Selection height1Selection2 = info.height1Selection;
		    if (height1Selection2 != X20Height1Selection.NA)
		    {
			    setupCommands.Add(MrxX20Command(height1Selection2));
		    }
		    X20Height2Selection height2Selection2 = info.height2Selection;
		    if (height2Selection2 != X20Height2Selection.NA)
		    {
			    setupCommands.Add(MrxX20Command(height2Selection2));
		    }
            #endregion

		    return output;
	    }

	    /// <summary>
	    /// These lookups throw KeyNotFoundException for anything not in the tables, such as
	    /// Subwoofer1 or SubwooferL, which AddProfile can produce.
	    /// </summary>
	    public static short Number(Profile p)
	    {
		    return (short)numbers_profile[p];
	    }

	    public static short Number(SpeakerCombination c)
	    {
		    return (short)numbers_combo[c];
	    }

	    public static short Number(Speaker s)
	    {
		    return (short)numbers_spkr[s];
	    }

	    /// <summary>
	    /// Each mask equals 1 shifted left by the speaker's number. For example, Height1Left is
	    /// number 8, so its mask is 256.
	    /// </summary>
	    public static short Mask(Speaker s)
	    {
		    return (short)masks[s];
	    }
        #endregion conversion

        #region additional commands
		
	    /// <summary>
	    /// Each overload builds a set command from a prefix plus the selection's integer value, a
	    /// matching query ending in "?", and a readable description. For example, a value of 2
	    /// gives "ARCH2S2".
	    /// </summary>
	    public static Command MrxX20Command(X20Height2Selection height2Selection)
	    {
		    return new CommandHelper(FormatHelper.Format("ARCH2S{0}", new object[]
		    {
			    (int)height2Selection
		    }), FormatHelper.Format("ARCH2S?", new object[0]), FormatHelper.Format("Setting the 'Height 2' selection to {0}", new object[]
		    {
			    MrxX20MeasInfo.ToString(height2Selection)
		    }));
	    }

	    public static Command MrxX20Command(X20Height1Selection height1Selection)
	    {
		    return new CommandHelper(FormatHelper.Format("ARCH1S{0}", new object[]
		    {
			    (int)height1Selection
		    }), FormatHelper.Format("ARCH1S?", new object[0]), FormatHelper.Format("Setting the 'Height 1' selection to {0}", new object[]
		    {
			    MrxX20MeasInfo.ToString(height1Selection)
		    }));
	    }

	    public static Command MrxX20Command(X20Height2AmpSelection height2AmpSelection)
	    {
		    return new CommandHelper(FormatHelper.Format("ARCH2A{0}", new object[]
		    {
			    (int)height2AmpSelection
		    }), FormatHelper.Format("ARCH2A?", new object[0]), FormatHelper.Format("Setting the 'Height 2 Amp' selection to {0}", new object[]
		    {
			    MrxX20MeasInfo.ToString(height2AmpSelection)
		    }));
	    }

	    public static Command MrxX20Command(X20BackAmpSelection backAmpSelection)
	    {
		    return new CommandHelper(FormatHelper.Format("ARCBAS{0}", new object[]
		    {
			    (int)backAmpSelection
		    }), FormatHelper.Format("ARCBAS?", new object[0]), FormatHelper.Format("Setting the 'Back Amp' selection to {0}", new object[]
		    {
			    MrxX20MeasInfo.ToString(backAmpSelection)
		    }));
	    }
        #endregion

        #region internals

        private static Dictionary<Speaker, uint> numbers_spkr = new Dictionary<Speaker, uint>();
	    private static Dictionary<Speaker, uint> masks = new Dictionary<Speaker, uint>();
	    private static Dictionary<SpeakerCombination, uint> numbers_combo = new Dictionary<SpeakerCombination, uint>();
	    private static Dictionary<Profile, uint> numbers_profile = new Dictionary<Profile, uint>();
	    /// <summary>
	    /// Every instance shares this one stop command, built with 0 and "None".
	    /// </summary>
	    private static Command stop = new MrxX20SpeakerMeasCommand(0u, "None");
	    private List<Command> start;
	    private uint posn;
	    private BasicSpeaker spkr;
	    private BasicProfile profile;
	    /// <summary>
	    /// Adds one measurement per enabled speaker for listener positions 0 up to
	    /// numberOfPositions minus 1, in a fixed order. A count of 0 adds nothing. For example, 2
	    /// positions with a center and a sub on a non-STR model give FL, C, FR, Sub twice, for 8
	    /// entries.
	    /// </summary>
	    private static void AddProfile(MrxX20ProfileMeasInfo profileInfo, BasicProfile profile, ref List<MeasurementInfo> dest, Processor proc)
	    {
		    uint listener = 0u;
		    uint numberOfPositions = profileInfo.numberOfPositions;
		    while (listener != numberOfPositions)
		    {
			    dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.FrontLeft, profile, listener, proc));
			    if (profileInfo.center)
			    {
				    dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.Center, profile, listener, proc));
			    }
			    dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.FrontRight, profile, listener, proc));
			    // Backs are added only inside the surrounds block, so they are skipped whenever
			    // surrounds are off. The order goes round the room: right surround, right back,
			    // left back, left surround.
			    if (profileInfo.surrounds)
			    {
				    dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.SurroundRight, profile, listener, proc));
				    if (profileInfo.backs)
				    {
					    dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.BackRight, profile, listener, proc));
					    dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.BackLeft, profile, listener, proc));
				    }
				    dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.SurroundLeft, profile, listener, proc));
			    }
			    if (profileInfo.subwoofer)
			    {
                    // The processor is cast to MrxX20Base, which throws InvalidCastException for
                    // any other type. The sub mode is read only for the STR model; the other two
                    // modes fall back to a single Subwoofer.
                    if (((MrxX20Base)proc).GetBaseType() == X20ModelType.STR)
                    {
                        StrSubModeSelection sub_mode = profileInfo.sub_mode;
                        if (sub_mode == StrSubModeSelection.TwoSub)
                        {
                            dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.Subwoofer1, profile, listener, proc));
                            dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.Subwoofer2, profile, listener, proc));
                        }
                        else if (sub_mode == StrSubModeSelection.TwoSubStereo)
                        {
                            dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.SubwooferL, profile, listener, proc));
                            dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.SubwooferR, profile, listener, proc));
                        }
                        else
                        {
                            dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.Subwoofer, profile, listener, proc));
                        }
                    }
                    else
                    {
                        dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.Subwoofer, profile, listener, proc));
                    }
                }
			    if (profileInfo.heights1)
			    {
				    dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.Height1Left, profile, listener, proc));
				    dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.Height1Right, profile, listener, proc));
			    }
			    if (profileInfo.heights2)
			    {
				    dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.Height2Left, profile, listener, proc));
				    dest.Add(new MrxX20SpeakerMeasInfo(BasicSpeaker.Height2Right, profile, listener, proc));
			    }
			    listener += 1u;
		    }
	    }

        #endregion internals

        /// <summary>
        /// Runs before the first use of the class, so the Number and Mask lookups always find these
        /// tables filled.
        /// </summary>
        static MrxX20SpeakerMeasInfo()
	    {
		    numbers_spkr[BasicSpeaker.FrontLeft] = 0u;
		    numbers_spkr[BasicSpeaker.Center] = 1u;
		    numbers_spkr[BasicSpeaker.FrontRight] = 2u;
		    numbers_spkr[BasicSpeaker.SurroundLeft] = 3u;
		    numbers_spkr[BasicSpeaker.SurroundRight] = 4u;
		    numbers_spkr[BasicSpeaker.BackLeft] = 5u;
		    numbers_spkr[BasicSpeaker.BackRight] = 6u;
		    numbers_spkr[BasicSpeaker.Subwoofer] = 7u;
		    numbers_spkr[BasicSpeaker.Height1Left] = 8u;
		    numbers_spkr[BasicSpeaker.Height1Right] = 9u;
		    numbers_spkr[BasicSpeaker.Height2Left] = 10u;
		    numbers_spkr[BasicSpeaker.Height2Right]= 11u;
		    masks[BasicSpeaker.FrontLeft] = 1u;
		    masks[BasicSpeaker.Center] = 2u;
		    masks[BasicSpeaker.FrontRight] = 4u;
		    masks[BasicSpeaker.SurroundLeft] = 8u;
		    masks[BasicSpeaker.SurroundRight] = 16u;
		    masks[BasicSpeaker.BackLeft] = 32u;
		    masks[BasicSpeaker.BackRight] = 64u;
		    masks[BasicSpeaker.Subwoofer] = 128u;
		    masks[BasicSpeaker.Height1Left] = 256u;
		    masks[BasicSpeaker.Height1Right] = 512u;
		    masks[BasicSpeaker.Height2Left] = 1024u;
		    masks[BasicSpeaker.Height2Right] = 2048u;
		    numbers_combo[BasicSpeakerCombination.Fronts] = 0u;
		    numbers_combo[BasicSpeakerCombination.Center] = 1u;
		    numbers_combo[BasicSpeakerCombination.Surrounds] = 2u;
		    numbers_combo[BasicSpeakerCombination.Backs] = 3u;
		    numbers_combo[BasicSpeakerCombination.Subwoofer] = 4u;
		    numbers_combo[BasicSpeakerCombination.Heights1] = 5u;
		    numbers_combo[BasicSpeakerCombination.Heights2] = 6u;
		    numbers_profile[BasicProfile.Config1] = 0u;
		    numbers_profile[BasicProfile.Config2] = 1u;
		    numbers_profile[BasicProfile.Config3] = 2u;
		    numbers_profile[BasicProfile.Config4] = 3u;
	    }
    }
}
