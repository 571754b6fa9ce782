/*
 * Describes the receiver-specific pieces of a room-measurement program. It defines the fixed
 * speakers, speaker groups and two profiles, and the commands that start and stop a per-speaker
 * sweep or check coefficients. MrxX10SpeakerMeasInfo.FromMrxX10MeasInfo expands a measurement
 * setup into one MeasurementInfo per speaker, position and profile. Each entry carries its own
 * start command and a shared stop command. MrxX10Checker and MrxX10Helper keep a
 * TargetCustomizationInfo consistent: fronts fall back to full range without a usable subwoofer
 * crossover, and backs depend on the surrounds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ProcessorLib;

namespace MrxX10
{
/// <summary>
/// Command helper that also accepts one extra exact response string besides whatever the base class
/// accepts, and pauses after it before reporting success.
/// </summary>
class MrxX10AltResponseCommandHelper : CommandHelper
{
    /// <summary>
    /// Compared with string.Equals, so a match is exact, ordinal and case-sensitive.
    /// </summary>
    string altAcceptedResponse;

    public MrxX10AltResponseCommandHelper(string set, string get, string description, string altAcceptedResponse)
        : base(set, get, description)
    {
        this.altAcceptedResponse = altAcceptedResponse;
    }

    /// <summary>
    /// On an exact match with the alternate string it sleeps for the inherited delay and returns
    /// OK; any other response is judged by CommandHelper.isRespOk unchanged.
    /// </summary>
    public override Command.Result isRespOk(String response)
    {
        //weird-ass command responses, cannot handle normally...
        if (altAcceptedResponse.Equals(response))
        {
            int sleepDuration = this.delay;
            // A negative delay skips the pause; zero still calls Sleep(0), which only yields the
            // thread.
            if (sleepDuration >= 0)
            {
                System.Threading.Thread.Sleep(sleepDuration);
            }
            return Command.Result.OK;
        }
        return base.isRespOk(response);
    }
}

/// <summary>
/// Write-only command: setter returns the string given at construction, getter and userDescription
/// return null, and isRespOk reports FAIL for every response.
/// </summary>
class MrxX10SectionCoefCommand : Command
{
    private string set;

    public MrxX10SectionCoefCommand(string set)
    {
        this.set = set;
    }

    override public string setter()
    {
        return set;
    }

    override public string getter()
    {
        return null;
    }

    override public string userDescription()
    {
        return null;
    }

    override public Result isRespOk(string response)
    {
        return Result.FAIL;
    }
}

/// <summary>
/// Read-only command: getter sends the query string and there is no setter. It succeeds only when
/// the reply matches the expected string exactly.
/// </summary>
class MrxX10ArcBlockChecksumCommand : Command
{
    private string get;
    private String expectedResponse;
    private bool displayVerifying;

    public MrxX10ArcBlockChecksumCommand(string get, String expectedResponse, bool displayVerifying)
    {
        this.get = get;
        this.expectedResponse = expectedResponse;
        this.displayVerifying = displayVerifying;
    }

    override public string setter()
    {
        return null;
    }

    override public string getter()
    {
        return get;
    }

    /// <summary>
    /// Returns a progress text only when built with displayVerifying set; otherwise null.
    /// </summary>
    override public string userDescription()
    {
        if (displayVerifying)
        {
            return "Verifying coefficients...";
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Ordinal, case-sensitive comparison, so any extra whitespace or case difference in the reply
    /// yields FAIL.
    /// </summary>
    override public Result isRespOk(string response)
    {
        return response.Equals(expectedResponse) ? Command.Result.OK : Command.Result.FAIL;
    }
}

/// <summary>
/// Starts the ARC sweep on the speakers in mask (one bit per speaker, see MrxX10Speaker.Mask);
/// mask 0 stops it.
/// </summary>
class MrxX10SpeakerMeasCommand : CommandHelper
{
    /// <summary>
    /// The mask is written as four upper-case hex digits. SurroundLeft (index 3) has mask 8 and
    /// sends "ARCCRP0008", Subwoofer (index 7) has mask 128 and sends "ARCCRP0080", and the stop
    /// command's mask 0 sends "ARCCRP0000".
    /// </summary>
    public MrxX10SpeakerMeasCommand(Int16 mask, string name)
        : base(FormatHelper.Format("ARCCRP{0:X4}", mask), "ARCCRP?", FormatHelper.Format("ARC sweep: {0}", name))
    {
    }
}

/// <summary>
/// Closed set of five speaker groups, each with a fixed number 0 to 4; only the private
/// constructors create instances, so the static fields are the only values.
/// </summary>
class MrxX10SpeakerCombination : BasicSpeakerCombination
{
    public static MrxX10SpeakerCombination Fronts;
    public static MrxX10SpeakerCombination Center;
    public static MrxX10SpeakerCombination Surrounds;
    public static MrxX10SpeakerCombination Backs;
    public static MrxX10SpeakerCombination Subwoofer;

    private Int16 mrxSpkrCombination;
    /// <summary>
    /// Only Subwoofer is built with isSub true; the other four use the two-argument constructor
    /// that passes false.
    /// </summary>
    static MrxX10SpeakerCombination()
    {
        Fronts = new MrxX10SpeakerCombination(0, "Fronts");
        Center = new MrxX10SpeakerCombination(1, "Center");
        Surrounds = new MrxX10SpeakerCombination(2, "Surrounds");
        Backs = new MrxX10SpeakerCombination(3, "Backs");
        Subwoofer = new MrxX10SpeakerCombination(4, "Subwoofer", true);
    }

    private MrxX10SpeakerCombination(Int16 mrxSpkrCombination, String name)
        : base(name, false)
    {
        this.mrxSpkrCombination = mrxSpkrCombination;
    }

    private MrxX10SpeakerCombination(Int16 mrxSpkrCombination, string name, bool isSub)
        : base(name, isSub)
    {
        this.mrxSpkrCombination = mrxSpkrCombination;
    }

    public Int16 Number { get { return mrxSpkrCombination; } }

    /// <summary>
    /// Matches the display names exactly, such as "Surrounds"; any other name throws XmlException
    /// rather than returning null.
    /// </summary>
    public static MrxX10SpeakerCombination Lookup(string name)
    {
        if (name.Equals(Fronts.Name))
        {
            return Fronts;
        }
        else if (name.Equals(Center.Name))
        {
            return Center;
        }
        else if (name.Equals(Surrounds.Name))
        {
            return Surrounds;
        }
        else if (name.Equals(Backs.Name))
        {
            return Backs;
        }
        else if (name.Equals(Subwoofer.Name))
        {
            return Subwoofer;
        }
        throw new System.Xml.XmlException("Invalid MrxX10SpeakerCombination name");
    }

    /// <summary>
    /// Accepts 0 to 4 and returns the group with that number; any other value throws XmlException.
    /// </summary>
    public static MrxX10SpeakerCombination Lookup(int mrxSpkrCombination)
    {
        if (mrxSpkrCombination == Fronts.mrxSpkrCombination)
        {
            return Fronts;
        }
        else if (mrxSpkrCombination == Center.mrxSpkrCombination)
        {
            return Center;
        }
        else if (mrxSpkrCombination == Surrounds.mrxSpkrCombination)
        {
            return Surrounds;
        }
        else if (mrxSpkrCombination == Backs.mrxSpkrCombination)
        {
            return Backs;
        }
        else if (mrxSpkrCombination == Subwoofer.mrxSpkrCombination)
        {
            return Subwoofer;
        }
        throw new System.Xml.XmlException("Invalid MrxX10SpeakerCombination combination index");
    }
}

/// <summary>
/// Eight fixed speakers, each tied to a group and numbered 0 to 7. The number is both its identity
/// and its bit position in the sweep mask.
/// </summary>
class MrxX10Speaker : BasicSpeaker
{
    public static MrxX10Speaker FrontLeft;
    public static MrxX10Speaker Center;
    public static MrxX10Speaker FrontRight;
    public static MrxX10Speaker SurroundRight;
    public static MrxX10Speaker BackRight;
    public static MrxX10Speaker BackLeft;
    public static MrxX10Speaker SurroundLeft;
    public static MrxX10Speaker Subwoofer;

    private Int16 mrxSpkrInd;

    /// <summary>
    /// Reading MrxX10SpeakerCombination fields here runs that class's static constructor first, so
    /// the groups exist before any speaker refers to them. FrontLeft and FrontRight share the
    /// Fronts group, and both sides of the surrounds and backs share their groups too.
    /// </summary>
    static MrxX10Speaker()
    {
        FrontLeft = new MrxX10Speaker(0, MrxX10SpeakerCombination.Fronts, "Front Left", "Left", Color.Blue);
        String center = "Center";
        Center = new MrxX10Speaker(1, MrxX10SpeakerCombination.Center, center, center, Color.Green);
        FrontRight = new MrxX10Speaker(2, MrxX10SpeakerCombination.Fronts, "Front Right", "Right", Color.Red);
        SurroundLeft = new MrxX10Speaker(3, MrxX10SpeakerCombination.Surrounds, "Surround Left", "Left", Color.Cyan);
        SurroundRight = new MrxX10Speaker(4, MrxX10SpeakerCombination.Surrounds, "Surround Right", "Right", Color.IndianRed);
        BackLeft = new MrxX10Speaker(5, MrxX10SpeakerCombination.Backs, "Back Left", "Left", Color.DarkBlue);
        BackRight = new MrxX10Speaker(6, MrxX10SpeakerCombination.Backs, "Back Right", "Right", Color.DarkRed);
        String subName = "Subwoofer";
        Subwoofer = new MrxX10Speaker(7, MrxX10SpeakerCombination.Subwoofer, subName, subName, Color.Brown, Speaker.ExtraOptConfig.Sub);
        
    }

    /// <summary>
    /// Used only for Subwoofer, which also passes the Sub option and the values 30 and 120 to the
    /// base constructor; the other speakers use the shorter base constructor.
    /// </summary>
    private MrxX10Speaker(Int16 mrxSpkrInd, MrxX10SpeakerCombination combination, string name, string subName, Color color, Speaker.ExtraOptConfig cnfg)
        : base(combination, name, subName, color, cnfg, 30, 120)
    {
        this.mrxSpkrInd = mrxSpkrInd;
    }

    private MrxX10Speaker(Int16 mrxSpkrInd, MrxX10SpeakerCombination combination, string name, string subName, Color color)
        : base(combination, name, subName, color)
    {
        this.mrxSpkrInd = mrxSpkrInd;
    }

    /// <summary>
    /// One bit per speaker: BackLeft, index 5, gives 1 &lt;&lt; 5 = 32 (0x20). The largest index,
    /// 7, gives 128, which fits in Int16.
    /// </summary>
    public Int16 Mask { get { return (Int16)(1 << mrxSpkrInd); } }
    public Int16 Number { get { return mrxSpkrInd; } }

    /// <summary>
    /// Exact name match against the eight full names such as "Front Left"; an unknown name throws
    /// XmlException.
    /// </summary>
    public static MrxX10Speaker Lookup(string name)
    {
        if (name.Equals(FrontLeft.Name))
        {
            return FrontLeft;
        }
        else if (name.Equals(Center.Name))
        {
            return Center;
        }
        else if (name.Equals(FrontRight.Name))
        {
            return FrontRight;
        }
        else if (name.Equals(SurroundRight.Name))
        {
            return SurroundRight;
        }
        else if (name.Equals(BackRight.Name))
        {
            return BackRight;
        }
        else if (name.Equals(BackLeft.Name))
        {
            return BackLeft;
        }
        else if (name.Equals(SurroundLeft.Name))
        {
            return SurroundLeft;
        }
        else if (name.Equals(Subwoofer.Name))
        {
            return Subwoofer;
        }
        throw new System.Xml.XmlException("Invalid MrxX10Speaker name");
    }

    /// <summary>
    /// Unlike the name lookup, an index outside 0 to 7 returns null instead of throwing, so callers
    /// must check the result.
    /// </summary>
    public static MrxX10Speaker Lookup(int mrxSpkrInd)
    {
        if (mrxSpkrInd == FrontLeft.mrxSpkrInd)
        {
            return FrontLeft;
        }
        else if (mrxSpkrInd == Center.mrxSpkrInd)
        {
            return Center;
        }
        else if (mrxSpkrInd == FrontRight.mrxSpkrInd)
        {
            return FrontRight;
        }
        else if (mrxSpkrInd == SurroundRight.mrxSpkrInd)
        {
            return SurroundRight;
        }
        else if (mrxSpkrInd == BackRight.mrxSpkrInd)
        {
            return BackRight;
        }
        else if (mrxSpkrInd == BackLeft.mrxSpkrInd)
        {
            return BackLeft;
        }
        else if (mrxSpkrInd == SurroundLeft.mrxSpkrInd)
        {
            return SurroundLeft;
        }
        else if (mrxSpkrInd == Subwoofer.mrxSpkrInd)
        {
            return Subwoofer;
        }
        return null;
    }
}

/// <summary>
/// Two fixed profiles: "Config 1" with number 0 and "Config 2" with number 1.
/// </summary>
class MrxX10Profile : BasicProfile
{
    private short number;

    public static MrxX10Profile Config1;
    public static MrxX10Profile Config2;

    private MrxX10Profile(short number, String name)
        : base(name)
    {
        this.number = number;
    }
    public short Number { get { return number; } }

    public static MrxX10Profile Lookup(string name)
    {
        if (name.Equals(Config1.Name))
        {
            return Config1;
        }
        else if (name.Equals(Config2.Name))
        {
            return Config2;
        }
        throw new System.Xml.XmlException("Invalid MrxX10Profile name");
    }

    /// <summary>
    /// Only 0 and 1 are valid; any other number throws XmlException.
    /// </summary>
    public static MrxX10Profile Lookup(int number)
    {
        if (number == 0)
        {
            return Config1;
        }
        else if (number == 1)
        {
            return Config2;
        }
        throw new System.Xml.XmlException("Invalid MrxX10Profile number");
    }

    static MrxX10Profile()
    {
        Config1 = new MrxX10Profile(0, "Config 1");
        Config2 = new MrxX10Profile(1, "Config 2");
    }
}

partial class MrxX10SpeakerMeasInfo : MeasurementInfo
{
    /// <summary>
    /// One stop command shared by every instance: a sweep with mask 0, which ends whichever speaker
    /// is sweeping.
    /// </summary>
    private static Command stop;

    static MrxX10SpeakerMeasInfo()
    {
        stop = new MrxX10SpeakerMeasCommand(0, "None");
    }

    private Command start;
    private UInt32 posn;
    private MrxX10Speaker spkr;
    private MrxX10Profile profile;

    /// <summary>
    /// Builds the start command from the speaker's mask and name, so each measurement sweeps only
    /// its own speaker.
    /// </summary>
    public MrxX10SpeakerMeasInfo(MrxX10Speaker s, MrxX10Profile p, UInt32 position)
    {
        this.start = new MrxX10SpeakerMeasCommand(s.Mask, s.Name);
        this.posn = position;
        this.spkr = s;
        this.profile = p;
    }

    /// <summary>
    /// Each call returns a fresh one-element list; the Command inside is the same object every
    /// time.
    /// </summary>
    override public List<Command> getStart()
    {
        List<Command> retval = new List<Command>();
        retval.Add(start);
        return retval;
    }

    override public List<Command> getStop()
    {
        List<Command> retval = new List<Command>();
        retval.Add(stop);
        return retval;
    }

    override public UInt32 getListenerPosition() { return posn; }
    override public Speaker getSpeaker() { return spkr; }
    override public Profile getProfile() { return profile; }

    /// <summary>
    /// Profile 1 is always expanded under Config1. Profile 2 is expanded under Config2 only when
    /// pf2SameAs1 is false. Whatever setupCommands held before is replaced by a new list with the
    /// single back-amp selection command.
    /// </summary>
    public static List<MeasurementInfo> FromMrxX10MeasInfo(MrxX10MeasInfo info, ref List<Command> setupCommands)
    {
        List<MeasurementInfo> retval = null;
        retval = new List<MeasurementInfo>();
        AddProfile(info.pf1, MrxX10Profile.Config1, ref retval);
        if (!info.pf2SameAs1)
        {
            AddProfile(info.pf2, MrxX10Profile.Config2, ref retval);
        }
        setupCommands = new List<Command>();
        setupCommands.Add(Module1.MakeBackAmpSelectionCommand(info.backAmpSelection));

        return retval;
    }

    /// <summary>
    /// For each position from 0 up to numberOfPositions, appends that position's speakers in the
    /// order FL, C, FR, SR, BR, BL, SL, Sub. All entries of one position come before the next.
    /// Example: two positions with every option set give 8 entries per position, 16 in all; zero
    /// positions add nothing.
    /// </summary>
    private static void AddProfile(MrxX10ProfileMeasInfo profileInfo, MrxX10Profile profile, ref List<MeasurementInfo> dest)
    {
        UInt32 pos = 0;
        while (pos < profileInfo.numberOfPositions)
        {
            dest.Add(new MrxX10SpeakerMeasInfo(MrxX10Speaker.FrontLeft, profile, pos));
            if (profileInfo.center)
            {
                dest.Add(new MrxX10SpeakerMeasInfo(MrxX10Speaker.Center, profile, pos));
            }
            dest.Add(new MrxX10SpeakerMeasInfo(MrxX10Speaker.FrontRight, profile, pos));
            // Back speakers are added only inside the surrounds branch, so backs without surrounds
            // are never measured.
            if (profileInfo.surrounds)
            {
                dest.Add(new MrxX10SpeakerMeasInfo(MrxX10Speaker.SurroundRight, profile, pos));
                if (profileInfo.backs)
                {
                    dest.Add(new MrxX10SpeakerMeasInfo(MrxX10Speaker.BackRight, profile, pos));
                    dest.Add(new MrxX10SpeakerMeasInfo(MrxX10Speaker.BackLeft, profile, pos));
                }
                dest.Add(new MrxX10SpeakerMeasInfo(MrxX10Speaker.SurroundLeft, profile, pos));
            }
            if (profileInfo.subwoofer)
            {
                dest.Add(new MrxX10SpeakerMeasInfo(MrxX10Speaker.Subwoofer, profile, pos));
            }
            pos++;
        }
    }
}

/// <summary>
/// Holds the enable and correction rules for speaker groups; EnabledState and CheckValues use the
/// same two conditions.
/// </summary>
static class MrxX10Checker
{
    /// <summary>
    /// Always writes both out flags and returns whether the group is present. Fronts: the combo is
    /// enabled and the check is enabled only when a subwoofer with non-zero crossover exists.
    /// Backs: both depend on surrounds present with non-zero crossover. Other present groups: both
    /// true. Absent group: both false.
    /// </summary>
    public unsafe static bool EnabledState(TargetCustomizationInfo p, SpeakerCombination s, bool* comboEnable, bool* checkEnable)
    {
        if (p.contains(s))
            {
                if (MrxX10SpeakerCombination.Fronts.Equals(s))
                {
                    *comboEnable = true;
                    *checkEnable = p.contains(MrxX10SpeakerCombination.Subwoofer) && p.get_Crossover(MrxX10SpeakerCombination.Subwoofer) != 0;
                }
                else if (MrxX10SpeakerCombination.Backs.Equals(s))
                {
                    *comboEnable = p.contains(MrxX10SpeakerCombination.Surrounds) && p.get_Crossover(MrxX10SpeakerCombination.Surrounds) != 0;
                    *checkEnable = *comboEnable;
                }
                else
                {
                    *comboEnable = true;
                    *checkEnable = true;
                }
                return true;
            }else{
                *comboEnable = false;
                *checkEnable = false;
                return false;
            }
    }

    /// <summary>
    /// Corrects the data in place: fronts become full range when there is no subwoofer or its
    /// crossover is 0, and backs get crossover 0 when surrounds are missing or have crossover 0.
    /// </summary>
    public static void CheckValues(TargetCustomizationInfo p)
    {
        if (p.contains(MrxX10SpeakerCombination.Fronts))
        {
            if (!p.contains(MrxX10SpeakerCombination.Subwoofer) ||  p.get_Crossover(MrxX10SpeakerCombination.Subwoofer) == 0)
            {
                p.set_IsFullRange(MrxX10SpeakerCombination.Fronts, true);
            }
        }
        if (p.contains(MrxX10SpeakerCombination.Backs))
        {
            if (!p.contains(MrxX10SpeakerCombination.Surrounds)
                    || p.get_Crossover(MrxX10SpeakerCombination.Surrounds) == 0)
            {
                p.set_Crossover(MrxX10SpeakerCombination.Backs, 0);
            }
        }
    }    
}

class MrxX10MeasurementContext : MeasurementContext
{
    /// <summary>
    /// The only state this context adds; Clone copies it.
    /// </summary>
    private BACK_AMP_SELECTION backAmpSelection;
    public BACK_AMP_SELECTION BackAmpSelection
    {
        get { return this.backAmpSelection; }
        set { this.backAmpSelection = value; }
    }

    /// <summary>
    /// Only backAmpSelection is carried into the clone.
    /// </summary>
    public override object Clone()
    {
        MrxX10MeasurementContext clone = new MrxX10MeasurementContext();
        clone.backAmpSelection = this.backAmpSelection;       
        return clone;
    }
}

class MrxX10Helper
{
    /// <summary>
    /// Every listed group gets crossover 80. Subwoofer groups get default SubInfo and the others
    /// default SpkrInfo through the indexer. Room gain is 4 and the EQ upper limit is 5000.
    /// </summary>
    public static TargetCustomizationInfo MakeDefaultCustomizationInfo(List<SpeakerCombination> spkrs, string name)
    {
        TargetCustomizationInfo retval = new TargetCustomizationInfo();
            retval.RoomGain = 4 ;
            retval.MaxEqFs = 5000;
            retval.Name = name;
        bool subPresent = spkrs.Contains(MrxX10SpeakerCombination.Subwoofer);

        foreach (SpeakerCombination spkr in spkrs)
        {
            retval.set_Crossover(spkr, 80);
            if (spkr.IsSub)
            {
                SubInfo sub = GetDefaultSubInfo();
                retval.set_SubInfo(spkr, sub);
            }
            else
            {
                SpkrInfo info = GetDefaultSpkrInfo();
                retval[spkr] = info;
            }
            // The cast makes this a reference comparison with the Fronts instance, so full range
            // is set only for Fronts and only when the list has no Subwoofer; all other groups get
            // false.
            retval.set_IsFullRange(spkr, (object)spkr == MrxX10SpeakerCombination.Fronts && !subPresent);
        }
        return retval;
    }

    public static SubInfo GetDefaultSubInfo()
    {
        // Starts from default(SubInfo), so any field not set below keeps its zero or default
        // value.
        SubInfo subInfo = default(SubInfo);
        subInfo.Order = SubInfo.ORDER.O_2ND;
        subInfo.HpFreq = 20;
        subInfo.MinSubEqFreq = 20;
        return subInfo;
    }

    /// <summary>
    /// Defaults: Q set to 30 and the high-pass order left to AUTO.
    /// </summary>
    public static SpkrInfo GetDefaultSpkrInfo()
    {
        SpkrInfo info;
        info.Q = 30;
        info.hpOrder = SpkrInfo.ORDER.AUTO;
        return info;
    }
}

}
