/*
 * Provides small helpers for talking to a device: formatting with the invariant culture, packing
 * integers into byte arrays low byte first, several Command implementations and fixed sets of
 * profiles, sample rates and speaker groups. Each command pairs a set string and a get string with
 * a check on the response. Commands hold state that changes as responses arrive. A
 * VerifyGetThenSetIfNotEqual empties its partner CommandHelper through clear() when the device
 * already reports the desired value. MultiStageGetThenMaybeDelayAndSetCommand flips a flag that
 * changes its setter and description on the next round. The Lookup methods return shared static
 * instances and throw XmlException for an unknown key.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Xml;
using System.Windows.Forms;

namespace ProcessorLib
{
    class FormatHelper
    {
	/// <summary>
	/// Formatting uses the invariant culture, so output does not depend on the machine's locale; a
	/// double 1.5 always gives "1.5", never "1,5".
	/// </summary>
	public static string Format (string format, params Object[] args)
	{
		return String.Format(CultureInfo.InvariantCulture, format, args);
	}

        /// <summary>
        /// Writes the low byte first and returns the next free index, so calls can be chained;
        /// 0x1234 at offset 4 stores 0x34 at 4 and 0x12 at 5, then returns 6. An offset with fewer
        /// than two bytes left throws IndexOutOfRangeException.
        /// </summary>
        public static UInt32 FillBytesLE(byte[] dest, UInt32 offset, UInt16 value)
        {
            dest[offset++] = (byte)value;
            dest[offset++] = (byte)(value >> 8);
            return offset;
        }

        /// <summary>
        /// Follows the same chaining rule for four bytes: 0x11223344 at offset 0 gives 44 33 22 11
        /// and returns 4.
        /// </summary>
        public static UInt32 FillBytesLE(byte[] dest, UInt32 offset, UInt32 value)
        {
            dest[offset++] = (byte)(value);
            dest[offset++] = (byte)(value >> 8);
            dest[offset++] = (byte)(value >> 16);
            dest[offset++] = (byte)(value >> 24);
            return offset;
        }
        /// <summary>
        /// Writes the upper 16-bit half before the lower half, each half low byte first; 0x11223344
        /// at offset 0 gives 22 11 44 33 and returns 4.
        /// </summary>
        public static UInt32 FillBytesLE_HL(byte[] dest, UInt32 offset, UInt32 value)
        {
            dest[offset++] = (byte)(value >> 16);
            dest[offset++] = (byte)(value >> 24);
            dest[offset++] = (byte)(value);
            dest[offset++] = (byte)(value >> 8);
            return offset;
        }
    }

    /// <summary>
    /// A generic command whose success test is an exact echo of its own set string.
    /// </summary>
    class CommandHelper : Command
    {
        protected String set, get, description;
        protected int delay;
        /// <summary>
        /// Leaves every field at its default so a derived class can assign the fields itself, as
        /// VerifyGetThenSetIfNotEqual does.
        /// </summary>
        protected CommandHelper()
        {
        }
        /// <summary>
        /// Chains with a delay of 0, so isRespOk never sleeps for commands built this way.
        /// </summary>
        public CommandHelper(String set, String get, String description) : this(set, get, description, 0)
        {
        }
        /// <summary>
        /// delay is the time in milliseconds that isRespOk waits after an OK response.
        /// </summary>
        public CommandHelper(String set, String get, String description, int delay)
        {
            this.set = set;
            this.get = get;
            this.description = description;
            this.delay = delay;
        }
        public override string setter()
        {
            return set;
        }
        public override string getter()
        {
            return get;
        }
        public override string userDescription()
        {
            return description;
        }
        public override Result isRespOk(string response)
        {
            Result ret;
            // OK needs the response to equal the set string exactly, an ordinal and case-sensitive
            // match. Any other response, null included, asks for a retry rather than a failure.
            if (set.Equals(response)) ret = Result.OK;
            else ret = Result.RETRY;
            int sleep = delay;
            // The pause follows only an OK, so retried exchanges are not slowed.
            if (ret == Result.OK && sleep > 0)
                Thread.Sleep(sleep);
            return ret;
        }
        /// <summary>
        /// Empties the command in place, after which setter, getter and userDescription return null
        /// and delay is 0. VerifyGetThenSetIfNotEqual calls this on its partner, and nothing in
        /// this class restores the values.
        /// </summary>
        public virtual void clear()
        {
            set = null;
            get = null;
            description = null;
            delay = 0;
        }
    }


    /// <summary>
    /// send a verify command.  if the response matches the desired result, then clear the other command.  This is so
    /// that the other command only gets sent if the device is not already in the desired state.
    /// </summary>
    class VerifyGetThenSetIfNotEqual : CommandHelper
    {
        /// <summary>
        /// The partner command that gets emptied when the verify response already matches.
        /// </summary>
        CommandHelper othercmd;
        String desired_result;
        public VerifyGetThenSetIfNotEqual(String first_get, String desired_result, CommandHelper othercmd, String get_description)
        {
            // set stays null, so this command only queries the device.
            this.set = null;
            this.get = first_get;
            this.description = get_description;
            this.othercmd = othercmd;
            this.desired_result = desired_result;
        }

        public override Result isRespOk(string response)
        {
            // A null or empty reply is retried, and any other reply is OK whether or not it
            // matches. Only an exact match with desired_result clears the partner: with desired
            // "ON", a reply of "ON" clears it, while "OFF" leaves it intact, and both return OK.
            if (String.IsNullOrEmpty(response)) return Result.RETRY;
            if (response.Equals(desired_result)) othercmd.clear();
            return Result.OK;
        }
    }

    /// <summary>
    /// A command that waits before its set string is handed out and accepts only one exact
    /// response.
    /// </summary>
    class PreDelayCommand : Command
    {
        private String set, get, expectedResult, description;
        private int delay;
        /// <summary>
        /// delay is the time in milliseconds waited before the set command is sent; a response
        /// equal to expectedResult counts as OK.
        /// </summary>
        public PreDelayCommand(int delay, String set, String get, String expectedResult, String description)
        {
            this.delay = delay;
            this.set = set;
            this.get = get;
            this.expectedResult = expectedResult;
            this.description = description;
        }
        public override string setter()
        {
            // The wait runs inside setter itself, so every call on a command with a set string
            // blocks for delay milliseconds. A null set returns at once.
            if (set != null && delay > 0)
                Thread.Sleep(delay);
            return set;
        }
        public override string getter()
        {
            return get;
        }
        public override Result isRespOk(string response)
        {
            // The static String.Equals accepts nulls, so a null expectedResult matches only a null
            // response.
            return String.Equals(expectedResult, response) ? Result.OK : Result.RETRY;
        }
        public override string userDescription()
        {
            return description;
        }
    }

    class MultiStageGetThenMaybeDelayAndSetCommand : Command
    {
        private String set, get, expectedResultDelayAndSet, expectedResultNoDelayAndNoSet, descriptionDelayAndSet, descriptionNoDelayAndNoSet;
        /// <summary>
        /// Starts false, so the first round sends no set and reports descriptionNoDelayAndNoSet.
        /// </summary>
        private bool doDelayAndSet;
        private int delay;
        /// <summary>
        /// The get is sent first. A response equal to expectedResultDelayAndSet makes the next
        /// round send set and wait delay milliseconds once the device answers with
        /// expectedResultNoDelayAndNoSet; that response alone needs no set.
        /// </summary>
        public MultiStageGetThenMaybeDelayAndSetCommand(int delay, String set, String get, String expectedResultDelayAndSet, String expectedResultNoDelayAndNoSet, String descriptionDelayAndSet, String descriptionNoDelayAndNoSet)
        {
            this.delay = delay;
            this.set = set;
            this.get = get;
            this.expectedResultDelayAndSet = expectedResultDelayAndSet;
            this.expectedResultNoDelayAndNoSet = expectedResultNoDelayAndNoSet;
            this.descriptionDelayAndSet = descriptionDelayAndSet;
            this.descriptionNoDelayAndNoSet = descriptionNoDelayAndNoSet;
        }

        public override Result isRespOk(string response)
        {
            // A get answered with expectedResultDelayAndSet raises the flag, so the next setter
            // returns set. When the device then answers expectedResultNoDelayAndNoSet, the wait
            // runs once and the flag drops. If the first answer is already
            // expectedResultNoDelayAndNoSet, no wait happens. If both expected strings are equal,
            // this first test wins.
            if (String.Equals(expectedResultDelayAndSet, response))
            {
                doDelayAndSet = true;
                return Result.OK;
            }
            if (String.Equals(expectedResultNoDelayAndNoSet, response))
            {
                if (doDelayAndSet && delay > 0)
                    Thread.Sleep(delay);
                doDelayAndSet = false;
                return Result.OK;
            }
            // Any other response leaves the flag as it was and asks for a retry.
            return Result.RETRY;
        }

        public override string setter()
        {
            if (doDelayAndSet)
                return set;
            else
                return null;
        }

        public override string getter()
        {
            return get;
        }

        public override string userDescription()
        {
            // The description follows the same flag, so it changes as soon as isRespOk raises or
            // clears it.
            if (doDelayAndSet)
                return descriptionDelayAndSet;
            else
                return descriptionNoDelayAndNoSet;
        }
    }


    /// <summary>
    /// A query-only command that sends its base followed by "?" and keeps the rest of a matching
    /// reply as its result.
    /// </summary>
    class CommandWithSimpleResult : CommandWithResult
    {
        protected string @base, resultstr, description;
        public override string setter()
        {
            return null;
        }
        public override string getter()
        {
            return @base + "?";
        }
        public override Command.Result isRespOk(string response)
        {
            // With base "VOL", the reply "VOL-20" gives resultstr "-20". A reply without the
            // prefix is FAIL rather than RETRY and leaves resultstr unchanged.
            if (response.StartsWith(@base))
            {
                resultstr = response.Substring(@base.Length, response.Length - @base.Length);
                return Result.OK;
            }
            return Result.FAIL;
        }
        public override string userDescription()
        {
            return description;
        }
        public override string result()
        {
            return resultstr;
        }
    }

    partial class BasicProfile : Profile
    {
        private String name;
        /// <summary>
        /// Shared instances; since Equals below is reference equality, profiles are told apart by
        /// identity.
        /// </summary>
        public static BasicProfile Config1 = new BasicProfile("Profile1");
        public static BasicProfile Config2 = new BasicProfile("Profile2");
        public static BasicProfile Config3 = new BasicProfile("Profile3");
        public static BasicProfile Config4 = new BasicProfile("Profile4");
        protected BasicProfile(String name)
        {
            this.name = name;
        }
        public override string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Only the same instance compares equal, so two separately built profiles with one name
        /// are still different.
        /// </summary>
        public override bool Equals(Object obj)
        {
            return this == obj;
        }

        /// <summary>
        /// Accepts three case-sensitive spellings per profile, so "Profile2", "Config 2" and
        /// "Profile 2" all give Config2. Anything else throws XmlException.
        /// </summary>
        public static BasicProfile Lookup(String name)
        {
            if (name.Equals(Config1.name) || name.Equals("Config 1") || name.Equals("Profile 1"))
                return Config1;
            if (name.Equals(Config2.name) || name.Equals("Config 2") || name.Equals("Profile 2"))
                return Config2;
            if (name.Equals(Config3.name) || name.Equals("Config 3") || name.Equals("Profile 3"))
                return Config3;
            if (name.Equals(Config4.name) || name.Equals("Config 4") || name.Equals("Profile 4"))
                return Config4;
            throw new XmlException("Invalid BasicProfile number");
        }
    }

    partial class BasicFrequency : Frequency
    {
        private UInt32 hertz;
        /// <summary>
        /// Each instance wraps one sample rate in hertz and is reached through Lookup.
        /// </summary>
        public static BasicFrequency Fs48000 = new BasicFrequency(48000);
        public static BasicFrequency Fs44100 = new BasicFrequency(44100);
        public static BasicFrequency Fs32000 = new BasicFrequency(32000);
        public static BasicFrequency Fs96000 = new BasicFrequency(96000);
        public static BasicFrequency Fs88200 = new BasicFrequency(88200);
        public static BasicFrequency Fs64000 = new BasicFrequency(64000);
        public static BasicFrequency Fs192000 = new BasicFrequency(192000);
        public static BasicFrequency Fs176400 = new BasicFrequency(176400);
        public static BasicFrequency Fs128000 = new BasicFrequency(128000);
        public static BasicFrequency Fs3000 = new BasicFrequency(3000);
	public static BasicFrequency Fs46875 = new BasicFrequency(46875);
        protected BasicFrequency(UInt32 hertz)
        {
            this.hertz = hertz;
        }
        public override uint Hertz
        {
            get { return hertz; }
        }
        /// <summary>
        /// Checks the int against each Hertz in turn. Both the int and the uint are widened to
        /// long, so a negative value matches nothing and ends in the XmlException; 88200 returns
        /// Fs88200.
        /// </summary>
        public static BasicFrequency Lookup(int frequency)
        {
            if (frequency == Fs48000.Hertz)
                return Fs48000;
            if (frequency == Fs44100.Hertz)
                return Fs44100;
            if (frequency == Fs32000.Hertz)
                return Fs32000;
            if (frequency == Fs96000.Hertz)
                return Fs96000;
            if (frequency == Fs88200.Hertz)
                return Fs88200;
            if (frequency == Fs64000.Hertz)
                return Fs64000;
            if (frequency == Fs192000.Hertz)
                return Fs192000;
            if (frequency == Fs176400.Hertz)
                return Fs176400;
            if (frequency == Fs128000.Hertz)
                return Fs128000;
            if (frequency == Fs3000.Hertz)
                return Fs3000;
            if (frequency == Fs46875.Hertz)
                return Fs46875;
            throw new XmlException("Invalid MrxX10Frequency frequency");
        }
    }

    partial class BasicSpeakerCombination : SpeakerCombination
    {
        private String name;
        /// <summary>
        /// True only for the three subwoofer entries, which are built with the two-argument
        /// constructor.
        /// </summary>
        private bool isSub;
        public static BasicSpeakerCombination Fronts = new BasicSpeakerCombination("Fronts");
        public static BasicSpeakerCombination Center = new BasicSpeakerCombination("Center");
        public static BasicSpeakerCombination Surrounds = new BasicSpeakerCombination("Surrounds");
        public static BasicSpeakerCombination Backs = new BasicSpeakerCombination("Backs");
        public static BasicSpeakerCombination Heights1 = new BasicSpeakerCombination("Heights 1");
        public static BasicSpeakerCombination Heights2 = new BasicSpeakerCombination("Heights 2");
        public static BasicSpeakerCombination Subwoofer = new BasicSpeakerCombination("Subwoofer", true);
        public static BasicSpeakerCombination Subwoofer1 = new BasicSpeakerCombination("Subwoofer 1", true);
        public static BasicSpeakerCombination Subwoofer2 = new BasicSpeakerCombination("Subwoofer 2", true);
        protected BasicSpeakerCombination(String name) : this(name, false)
        {
        }
        protected BasicSpeakerCombination(String name, bool isSub)
        {
            this.name = name;
            this.isSub = isSub;
        }
        public override string Name
        {
            get { return name; }
        }
        public override bool IsSub
        {
            get { return isSub; }
        }

        /// <summary>
        /// Matching is exact and case-sensitive on the display name, spaces included, so "Heights
        /// 1" is found but "Heights1" throws XmlException.
        /// </summary>
        public static BasicSpeakerCombination Lookup(String name)
        {
            if (name.Equals(Fronts.name))
                return Fronts;
            if (name.Equals(Center.name))
                return Center;
            if (name.Equals(Surrounds.name))
                return Surrounds;
            if (name.Equals(Backs.name))
                return Backs;
            if (name.Equals(Heights1.name))
                return Heights1;
            if (name.Equals(Heights2.name))
                return Heights2;
            if (name.Equals(Subwoofer.name))
                return Subwoofer;
            if (name.Equals(Subwoofer1.name))
                return Subwoofer1;
            if (name.Equals(Subwoofer2.name))
                return Subwoofer2;
            throw new XmlException("Invalid BasicSpeakerCombination name");
        }
    }
}
