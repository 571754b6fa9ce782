using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace ProcessorLib
{
    /// <summary>
    /// A sample rate, compared by Hertz in EqCaps.getSampleFs.
    /// </summary>
    public abstract class Frequency
    {
        public abstract uint Hertz { get; }
    }

    /// <summary>
    /// One filter section of five coefficients; the field names follow the A (numerator) / B
    /// (feedback) convention, so reading them as another convention swaps the meaning.
    /// </summary>
    public class Biquad
    {
        public double A0;
        public double A1;
        public double A2;
        public double B1;
        public double B2;

        /// <summary>
        /// Copies the five doubles so the new biquad shares no state with b; b must not be null.
        /// </summary>
        public Biquad(Biquad b)
        {
            this.A0 = b.A0;
            this.A1 = b.A1;
            this.A2 = b.A2;
            this.B1 = b.B1;
            this.B2 = b.B2;
        }

        public Biquad(double A0, double A1, double A2, double B1, double B2)
        {
            this.A0 = A0;
            this.A1 = A1;
            this.A2 = A2;
            this.B1 = B1;
            this.B2 = B2;
        }

        /// <summary>
        /// The default is a pass-through section: A0 = 1 and every other coefficient 0 leaves the
        /// signal unchanged.
        /// </summary>
        public Biquad()
        {
            this.A0 = 1;
            this.A1 = 0;
            this.A2 = 0;
            this.B1 = 0;
            this.B2 = 0;
        }
    }
    /// <summary>
    /// Per-channel EQ: one gain plus an ordered list of biquads; the list reference is readonly,
    /// but its contents can change.
    /// </summary>
    public sealed class ChanEq : ICloneable
    {
        public double gain;
        public readonly List<Biquad> biquads;

        public int Count { get { return biquads.Count; } }
        /// <summary>
        /// Returns the biquad at the given index
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Biq")]
        public Biquad this[int i]
        {
            get { return biquads[i]; }
        }
        #region ICloneable Members
        /// <summary>
        /// Deep copy: every biquad is copied, so editing the clone never touches src.
        /// </summary>
        public ChanEq(ChanEq src)
        {
            biquads = new List<Biquad>();
            this.gain = src.gain;
            this.biquads.Capacity = src.biquads.Capacity;
            foreach (Biquad b in src.biquads)
                this.biquads.Add(new Biquad(b));
        }
        /// <summary>
        /// Starts at gain 1 with biqCount pass-through biquads; zero or a negative count gives an
        /// empty list.
        /// </summary>
        public ChanEq(int biqCount)
        {
            biquads = new List<Biquad>();
            this.gain = 1;
            if (biqCount > 0)
            {
                this.biquads.Capacity = biqCount;
                // Every slot gets its own copy, so editing one slot's fields leaves the others.
                Biquad newB = new Biquad();
                newB.A0 = 1;
                newB.A1 = 0;
                newB.A2 = 0;
                newB.B1 = 0;
                newB.B2 = 0;
                for (int i = 0; i < biqCount; ++i)
                {
                    biquads.Add(new Biquad(newB));
                }
            }
        }
        /// <summary>
        /// Reads the text form written by asSaveString: the gain, then A0 A1 A2 B1 B2 of each
        /// biquad, separated by white space. Any other count of numbers throws XmlException.
        /// </summary>
        public ChanEq(string s)
        {
            biquads = new List<Biquad>();
            string[] parts = (s ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || (parts.Length - 1) % 5 != 0)
                throw new System.Xml.XmlException("Invalid ChanEq text");
            this.gain = System.Xml.XmlConvert.ToDouble(parts[0]);
            for (int i = 1; i < parts.Length; i += 5)
                biquads.Add(new Biquad(System.Xml.XmlConvert.ToDouble(parts[i]), System.Xml.XmlConvert.ToDouble(parts[i + 1]),
                    System.Xml.XmlConvert.ToDouble(parts[i + 2]), System.Xml.XmlConvert.ToDouble(parts[i + 3]), System.Xml.XmlConvert.ToDouble(parts[i + 4])));
        }

        /// <summary>
        /// The text form of this EQ that ChanEq(string) reads back; numbers round-trip exactly.
        /// </summary>
        public string asSaveString()
        {
            StringBuilder sb = new StringBuilder(System.Xml.XmlConvert.ToString(gain));
            foreach (Biquad b in biquads)
                foreach (double d in new double[] { b.A0, b.A1, b.A2, b.B1, b.B2 })
                    sb.Append(' ').Append(System.Xml.XmlConvert.ToString(d));
            return sb.ToString();
        }
        #region ICloneable Members

        /// <summary>
        /// Returns the same deep copy as Clone(), typed as object for ICloneable.
        /// </summary>
        public object CloneAsObject()
        {
            return new ChanEq(this);
        }

        object ICloneable.Clone()
        {
            return this.CloneAsObject();
        }

        public ChanEq Clone()
        {
            return new ChanEq(this);
        }

        #endregion
        #endregion
    }
    /// <summary>
    /// EQ stored in three levels as profile -&gt; speaker -&gt; sample rate -&gt; ChanEq; keys are
    /// compared by reference unless the concrete classes override equality.
    /// </summary>
    public class SystemEq : ICloneable
    {
        #region protected member "data"
        private Dictionary<Profile, Dictionary<Speaker, Dictionary<Frequency, ChanEq>>> eqData;
        protected Dictionary<Profile, Dictionary<Speaker, Dictionary<Frequency, ChanEq>>> data
        {
            get { return eqData; }
            set { eqData = value; }
        }
        /// <summary>
        /// Only subclasses can create an instance directly; callers outside go through Clone.
        /// </summary>
        protected SystemEq() { }
        #endregion
        #region public member "Data"
        /// <summary>
        /// Accesses the raw EQ Data
        /// </summary>
        public Dictionary<Profile, Dictionary<Speaker, Dictionary<Frequency, ChanEq>>> Data
        {
            get { return eqData; }
            set { eqData = value; }
        }
        #endregion
        #region public member "ChanEqData"

        /// <summary>
        /// Returns or adds the EQ data indicated by the parameters
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("ChanEqData")]
        public ChanEq this[Profile p, Speaker s, Frequency f]
        {
            // Throws KeyNotFoundException if any of the three keys is missing; use TryGetChanEq
            // when a key may be absent.
            get
            {
                return eqData[p][s][f];
            }
            // Builds the missing inner levels, but the final Add throws if the sample rate is
            // already present, so this only inserts and never replaces. It also needs eqData to be
            // non-null, whereas AddGain creates eqData itself.
            set
            {
                if (!eqData.ContainsKey(p))
                {
                    eqData.Add(p, new Dictionary<Speaker, Dictionary<Frequency, ChanEq>>());
                }
                Dictionary<Speaker, Dictionary<Frequency, ChanEq>> byS = eqData[p];
                if (!byS.ContainsKey(s))
                {
                    byS.Add(s, new Dictionary<Frequency, ChanEq>());
                }
                byS[s].Add(f, value);
            }
        }
        /// <summary>
        /// returns the EQ data indicated by the parameters, or null
        /// </summary>
        public ChanEq TryGetChanEq(Profile p, Speaker s, Frequency f)
        {
            // Needs eqData to be non-null, because the first TryGetValue is called on it.
            Dictionary<Speaker, Dictionary<Frequency, ChanEq>> byS = null;
            Dictionary<Frequency, ChanEq> byF = null;
            ChanEq eq = null;
            if (eqData.TryGetValue(p, out byS) &&
                byS.TryGetValue(s, out byF) &&
                byF.TryGetValue(f, out eq)
                )
            {
                return eq;
            }
            return null;
        }
        #endregion
        #region Protected helpers for the technical side to add and retrieve data individually
        /// <summary>
        /// A helper function to handles all parts of the weird data structure below, with a single gain
        /// </summary>
        public void AddGain(Profile p, Speaker s, Frequency f, double gain, int biqCount)
        {
            // eqData starts null; AddGain creates it when it is still missing.
            if (eqData == null)
            {
                eqData = new Dictionary<Profile, Dictionary<Speaker, Dictionary<Frequency, ChanEq>>>();
            }
            Dictionary<Frequency, ChanEq> byF;
            Dictionary<Speaker, Dictionary<Frequency, ChanEq>> byS;

            if (!eqData.ContainsKey(p))
            {
                byS = new Dictionary<Speaker, Dictionary<Frequency, ChanEq>>();
                eqData.Add(p, byS);
            }
            else
            {
                byS = eqData[p];
            }
            if (!byS.ContainsKey(s))
            {
                byF = new Dictionary<Frequency, ChanEq>();
                byS.Add(s, byF);
            }
            else
            {
                byF = byS[s];
            }
            ChanEq chanEq;
            // Existing data keeps its biquads and only gets a new gain; biqCount is used only when
            // the entry is new.
            if (!byF.ContainsKey(f))
            {
                chanEq = new ChanEq(biqCount);
                byF.Add(f, chanEq);
            }
            else
            {
                chanEq = byF[f];
            }
            chanEq.gain = gain;
        }
        /// <summary>
        /// Gets the "magnitude" of the eq data from a "slice" of this guy, by p, s, and f
        /// </summary>
        /// <returns>The "magnitude" of the eq data from a "slice" of this guy, by p, s, and f</returns>
        public double GetGain(Profile p, Speaker s, Frequency f)
        {
            return eqData[p][s][f].gain;
        }
        /// <summary>
        /// Needs the entry to exist, for example through AddGain, and biqIndx must be below that
        /// entry's biquad count.
        /// </summary>
        public void SetBiq(Profile p, Speaker s, Frequency f, int biqIndx, Biquad b)
        {
            eqData[p][s][f].biquads[biqIndx] = b;
        }
        public Biquad GetBiq(Profile p, Speaker s, Frequency f, int biqIndx)
        {
            return eqData[p][s][f].biquads[biqIndx];
        }
        #endregion
        #region ICloneable Members
        public virtual object CloneAsObject()
        {
            return Clone();
        }

        object ICloneable.Clone()
        {
            return this.CloneAsObject();
        }

        /// <summary>
        /// Copies every ChanEq, so the result shares no biquads with this object. A null eqData stays
        /// null in the copy.
        /// </summary>
        public SystemEq Clone()
        {
            SystemEq result = new SystemEq();
            var d = eqData;
            if (d != null)
                result.eqData = Helper.CloneSimpleDictionary(d);
            return result;
        }

        #endregion
    }
    #region helper non-class
    public struct SpkrInfo
    {
        /// <summary>
        /// AUTO = 0, and O_1ST to O_6TH take the values 1 to 6, so a value cast to an integer
        /// equals the high-pass order; LAST marks the end of the range.
        /// </summary>
        public enum ORDER : uint
        {
            AUTO = 0,
            O_1ST,
            O_2ND,
            O_3RD,
            O_4TH, 
            O_5TH, 
            O_6TH, 
            LAST
        };
        public double Q;
        public ORDER hpOrder;

        public SpkrInfo(double Q, ORDER hpOrder)
        {
            this.Q = Q;
            this.hpOrder = hpOrder;
        }
    }
    public struct EqCaps
    {
        // the presence of this can be used to indicate and AMP that is compatabile with this cli.
        public ChirpInfo chirpInfo;
        // this one is used to tell the CLI the number of biquads needed in the final data arrays, so we can allocate room for it ahead of time.
        public uint biqCount;
        // these units are in hertz
        public uint absMaxEqFreq;
        /// <summary>
        /// absMaxEqFreq and absMinEqFreq bound the EQ range in hertz.
        /// </summary>
        public uint absMinEqFreq;

        // If there is/are multiple sample frequencies, these are the ones we need to have data for.  They are in Hertz.
        public List<Frequency> sampleFs;

        // these are the available speakers names, target curves, and speaker combinations
        // the names are in these sets, but the configuration has to go in separate code
        public List<Profile> profiles;
        public List<Speaker> speakers;
        public List<SpeakerCombination> combinations;

        // if allowed, the UI will present an option to enable or disable hiPass
        public bool allowDynamicHighpass;

        // if allowed, the UI will allow the user to enable or disable Bass Management (Filtering) during a sweep
        public bool canMeasureWithBassManagementOn;

        // if allowed, the UI will allow the user to instruct the AMP to set the volume on mode on during a sweep
        public bool canMeasureWithArcOn;

        // A given receiver may support multiple modes of operation for balancing levels.
        // This flag indicates which mode the receiver is using.
        public LEVEL_MODES levelBalanceMode;

        // this is a list of speakers on which the reference level for 2.0 or 2.1 can be calculated.
        public List<Speaker> speakers_for_reference_level;

        /// <summary>
        /// Returns the highest rate in sampleFs. If two rates tie, the first one wins, because the
        /// comparison is strict. An empty list throws, so sampleFs needs at least one entry. For
        /// example, 32000, 48000 and 44100 Hz give the 48000 Hz entry.
        /// </summary>
        public Frequency getSampleFs()
        {
            Frequency max = sampleFs[0];
            uint cur_max_int = max.Hertz;
            foreach (var ft in sampleFs)
            {
                if (cur_max_int < ft.Hertz)
                {
                    cur_max_int = ft.Hertz;
                    max = ft;
                }
            }
            return max;
        }
    }
    #endregion
    /// <summary>
    /// Per-target settings for each speaker combination: crossover, full-range flag, sub info and
    /// SpkrInfo, plus room gain, maximum EQ rate and a display name.
    /// </summary>
    public class TargetCustomizationInfo : ICloneable
    {
        private double roomGain;
        private uint maxEqFs;
        private string name;
        private Dictionary<SpeakerCombination, uint> spkrCrossovers;
        private Dictionary<SpeakerCombination, bool> isFullRange;
        private Dictionary<SpeakerCombination, SubInfo> subInfo;
        private Dictionary<SpeakerCombination, SpkrInfo> spkrInfo;

        /// <summary>
        /// A crossover equal to this value means the combination is switched off; see
        /// GetCombinationState.
        /// </summary>
        public static uint SPKR_OFF_CROSSOVER = 0;

        public TargetCustomizationInfo()
        {
            spkrCrossovers = new Dictionary<SpeakerCombination, uint>();
            isFullRange = new Dictionary<SpeakerCombination, bool>();
            subInfo = new Dictionary<SpeakerCombination, SubInfo>();
            spkrInfo = new Dictionary<SpeakerCombination, SpkrInfo>();
        }
        public virtual double RoomGain
        {
            get { return roomGain; }
            // Rounds to the nearest 1/8, for example 2.3 * 8 = 18.4, which rounds to 18 and gives
            // 2.25. Math.Round rounds a half to the even value, so 0.0625 gives 0.
            set { roomGain = Math.Round(value * 8) * (1 / 8.0); }
        }
        public virtual uint MaxEqFs
        {
            get { return maxEqFs; }
            set { maxEqFs = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Membership is checked against the crossover map only, so a combination that has just a
        /// full-range flag or SpkrInfo is reported as absent.
        /// </summary>
        public bool contains(SpeakerCombination spkr)
        {
            if (spkr == null)
            {
                return false;
            }
            return spkrCrossovers.ContainsKey(spkr);
        }
        /// <summary>
        /// A combination with no crossover throws ArgumentException, so check contains first.
        /// </summary>
        public uint get_Crossover(SpeakerCombination spkr)
        {
            uint crossover = 0;
            if (!spkrCrossovers.TryGetValue(spkr, out crossover))
                throw new ArgumentException();
            return crossover;
        }
        public void set_Crossover(SpeakerCombination spkr, uint value)
        {
            if (!spkrCrossovers.ContainsKey(spkr))
                spkrCrossovers.Add(spkr, value);
            else
                spkrCrossovers[spkr] = value;
        }
        /// <summary>
        /// Has no entry for the combination unless set_IsFullRange was called; in that case it
        /// throws ArgumentException.
        /// </summary>
        public bool get_IsFullRange(SpeakerCombination spkr)
        {
            bool fullRange = false;
            if (!isFullRange.TryGetValue(spkr, out fullRange))
                throw new ArgumentException();
            return fullRange;
        }
        /// <summary>
        /// Whether set_IsFullRange was called for the combination.
        /// </summary>
        internal bool containsFullRange(SpeakerCombination spkr)
        {
            return spkr != null && isFullRange.ContainsKey(spkr);
        }
        public void set_IsFullRange(SpeakerCombination spkr, bool value)
        {
            if (!isFullRange.ContainsKey(spkr))
                isFullRange.Add(spkr, value);
            else
                isFullRange[spkr] = value;
        }
        /// <summary>
        /// A missing combination throws KeyNotFoundException.
        /// </summary>
        public SubInfo get_SubInfo(SpeakerCombination spkr)
        {
            return subInfo[spkr];
        }
        public void set_SubInfo(SpeakerCombination spkr, SubInfo value)
        {
            if (!subInfo.ContainsKey(spkr))
                subInfo.Add(spkr, value);
            else
                subInfo[spkr] = value;
        }
        /// <summary>
        /// currently, the pow2 crossovers, q values and order of the highpass are only available at runtime.
        /// </summary>
        /// <param name="spkr">the speaker combination in question</param>
        /// <returns>the SpkrInfo struct</returns>
        [System.Runtime.CompilerServices.IndexerName("SpkrInfo")]
        public SpkrInfo this[SpeakerCombination spkr]
        {
            get
            {
                return spkrInfo[spkr];
            }
            set
            {
                if (!spkrInfo.ContainsKey(spkr))
                    spkrInfo.Add(spkr, value);
                else
                    spkrInfo[spkr] = value;
            }
        }
        #region ICloneable Members

        public virtual object CloneAsObject()
        {
            return Clone();
        }

        object ICloneable.Clone()
        {
            return this.CloneAsObject();
        }

        /// <summary>
        /// The dictionaries are copied but their values are not, which only matters if SubInfo is a
        /// reference type. SpkrInfo is a struct, so it is copied by value.
        /// </summary>
        public TargetCustomizationInfo Clone()
        {
            TargetCustomizationInfo result = new TargetCustomizationInfo();
            result.roomGain = this.roomGain;
            result.maxEqFs = this.maxEqFs;
            result.name = this.name;
            result.spkrCrossovers = Helper.CloneTrivialDictionary(this.spkrCrossovers);
            result.isFullRange = Helper.CloneTrivialDictionary(this.isFullRange);
            result.subInfo = Helper.CloneTrivialDictionary(this.subInfo);
            result.spkrInfo = Helper.CloneTrivialDictionary(this.spkrInfo);
            return result;
        }

        #endregion
    }
    public class SpeakerConfiguration
    {
        /// <summary>
        /// Encoding.ASCII replaces every non-ASCII character with '?', which keeps the name pure
        /// ASCII. A null name throws, so the constructor needs a non-null arcName.
        /// </summary>
        private static string FilterArcNameToASCIICharacters(string name)
        {
             return Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(name));
        }
        /// <summary>
        /// These maps are stored by reference and never null-checked, except refLev in calLevel.
        /// Callers must pass non-null custInfo and lev and must not share them unintentionally.
        /// </summary>
        private Dictionary<Profile, TargetCustomizationInfo> custInfo;
        private Dictionary<Profile, Dictionary<Speaker, double>> lev;
        private Dictionary<Profile, double> refLev;
        private string arcName;
        public Dictionary<Profile, TargetCustomizationInfo> TargetCustomizations
        {
            get { return custInfo; }
            set { custInfo = value; }
        }
        public Dictionary<Profile, Dictionary<Speaker, double>> SpkrLevels
        {
           get{ return lev; }
            set {lev = value; }
        }
        public Dictionary<Profile, double> RefLevelOffset
        {
            get { return refLev; }
            set { refLev = value; }
        }
        public string ArcName
        {
            get { return arcName; }
            set { arcName = value; }
        }
        public SpeakerConfiguration(Dictionary<Profile, TargetCustomizationInfo> targetCustomizations,
            Dictionary<Profile, Dictionary<Speaker, double>> spkrLevels,
            Dictionary<Profile, double> refLevelOffset, string arcName)
        {
            custInfo = targetCustomizations;
            lev = spkrLevels;
            refLev = refLevelOffset;
            this.arcName = FilterArcNameToASCIICharacters(arcName);

        }

        public TargetCustomizationInfo GetCustInfo(Profile p)
        {
            TargetCustomizationInfo c = null;
            if (custInfo.TryGetValue(p, out c))
            {
                return c;
            }
            return null;
        }
        public Dictionary<Speaker, double> GetLevels(Profile p)
        {
            Dictionary<Speaker, double> levels = null;
            if (lev.TryGetValue(p, out levels))
            {
                return levels;
            }
            return null;
        }
        /// <summary>
        /// Falls back to the profile's own Name when there is no customization.
        /// </summary>
        public string GetProfileName(Profile p)
        {
            TargetCustomizationInfo tci = null;
            if (!custInfo.TryGetValue(p, out tci))
            {
                tci = null;
            }
            if (tci == null)
            {
                return p.Name;
            }
            else
            {
                return tci.Name;
            }
        }
        /// <summary>
        /// A combination is on only if it has a crossover and that crossover is not
        /// SPKR_OFF_CROSSOVER. A missing profile or combination counts as off.
        /// </summary>
        public bool GetCombinationState(Profile p, SpeakerCombination c)
        {
            TargetCustomizationInfo tci = null;
            if (!custInfo.TryGetValue(p, out tci))
            {
                tci = null;
            }
            if ((tci != null) && tci.contains(c))
            {
                return tci.get_Crossover(c) == TargetCustomizationInfo.SPKR_OFF_CROSSOVER ? false : true;
            }
            return false;
        }
        public bool isFullRange(Profile p, SpeakerCombination c)
        {
            TargetCustomizationInfo tci = null;
            if (!custInfo.TryGetValue(p, out tci))
            {
                tci = null;
            }
            // A combination with no full-range flag is not full range.
            if ((tci != null) && tci.containsFullRange(c))
            {
                return tci.get_IsFullRange(c);
            }
            return false;
        }
        public uint crossover(Profile p, SpeakerCombination c)
        {
            TargetCustomizationInfo tci = null;
            if (!custInfo.TryGetValue(p, out tci))
            {
                tci = null;
            }
            if ((tci != null) && tci.contains(c))
            {
                return tci.get_Crossover(c);
            }
            // Uses 80 Hz as the default crossover when the profile or combination has no setting.
            return 80;
        }
        public double level(Profile p, Speaker s)
        {
            Dictionary<Speaker, double> levels = null;
            if (!lev.TryGetValue(p, out levels))
            {
                levels = null;
            }
            if ((levels != null) && levels.ContainsKey(s))
            {
                return levels[s];
            }
            // A missing profile or speaker gives a level of 0.
            return 0;
        }
        public double calLevel(Profile p)
        {
            if ((this.refLev != null) && this.refLev.ContainsKey(p))
            {
                return this.refLev[p];
            }
            return 0;
        }
    }
}
