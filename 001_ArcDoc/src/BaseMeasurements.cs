/*
 * Keeps the raw and derived data of a measurement run: a curve for each MeasurementInfo,
 * per-profile speaker level trims, reference levels and their offsets, a context, and a date. Each
 * collection is created on its first write. MeasResults wraps a BaseMeasurements, forwards level
 * access to it, answers queries over the raw curves, and runs combine-then-balance. BaseTargetInfo
 * holds the per-profile target customizations and can be cloned through ICloneable.
 */
using System;
using System.Collections.Generic;
using ProcessorLib;
using System.Windows.Forms;

public class BaseMeasurements
{
    //original speaker measurements
    protected Dictionary<MeasurementInfo, MeasurementCurve> originalSpeakerMeasurements = null;

    //this is a per profile measure of the relative levels
    protected Dictionary<Profile, Dictionary<Speaker, double>> spkrLevels = null;

    //this is a dictionary (on Profiles) of reference levels used in balance
    //the reference level pertains to the overall profile, not a particular
    //speaker.
    protected Dictionary<Profile, double> refLevel = null;

    //this is a dictionary (on Profiles) of offsets (in dB) used for level matching.
    //it can be assumed that if the global refLevel doesn't exist (or is empty),
    //then this offset is irrelevant.
    protected Dictionary<Profile, double> refLevelOffset = null;

    protected MeasurementContext context;

    protected DateTime measurementDate;

    protected BaseMeasurements()
    {
        // The date defaults to the time of construction, so a set that was never loaded still has
        // one.
        measurementDate = DateTime.Now;
    }

    public Dictionary<MeasurementInfo, MeasurementCurve> GetOriginalSpeakerMeasurements()
    {
        return originalSpeakerMeasurements;
    }

    /// <summary>
    /// nptr is wrapped in a MeasurementCurve, not copied, so the stored curve refers to the
    /// caller's native memory.
    /// </summary>
    public unsafe void Add(MeasurementInfo info, CCurve* nptr)
    {
        Add(info, new MeasurementCurve(nptr));
    }

    /// <summary>
    /// Keeps the curve itself (which owns its native curve).
    /// </summary>
    public void Add(MeasurementInfo info, MeasurementCurve curve)
    {
        if (originalSpeakerMeasurements == null)
            originalSpeakerMeasurements = new Dictionary<MeasurementInfo, MeasurementCurve>();
        // A MeasurementInfo added twice makes Add throw ArgumentException.
        originalSpeakerMeasurements.Add(info, curve);
    }

    public DateTime MeasurementDate
    {
        get { return measurementDate; }
        set { measurementDate = value; }
    }

    public MeasurementContext Context
    {
        get
        {
            return context;
        }
        set
        {
            context = value;
        }
    }

    public double get_RefLevelOffset(Profile p)
    {
        // Requires an offset already set for p: before any set the dictionary is null, and an
        // absent profile throws KeyNotFoundException.
        return refLevelOffset[p];
    }
    public void set_RefLevelOffset(Profile p, double value)
    {
        if (refLevelOffset == null)
            refLevelOffset = new Dictionary<Profile, double>();
        if (!refLevelOffset.ContainsKey(p))
            refLevelOffset.Add(p, value);
        else
            refLevelOffset[p] = value;
    }
    public Dictionary<Profile, double> GetRefLevelOffset()
    {
        return refLevelOffset;
    }

    public double get_RefLevel(Profile p)
    {
        // Same precondition as get_RefLevelOffset: a level must already have been set for p.
        return refLevel[p];
    }
    public void set_RefLevel(Profile p, double value)
    {
        if (refLevel == null)
            refLevel = new Dictionary<Profile, double>();
        if (!refLevel.ContainsKey(p))
            refLevel.Add(p, value);
        else
            refLevel[p] = value;
    }
    public Dictionary<Profile, double> GetRefLevel()
    {
        return refLevel;
    }

    //relative levels
    [System.Runtime.CompilerServices.IndexerName("SpkrLevel")]
    public double this[Profile p, Speaker s]
    {
        // Requires a trim already set for this profile and speaker.
        get { return spkrLevels[p][s]; }
        set
        {
            // For example, the first assignment to [p, s] on a new object creates the outer
            // dictionary, then p's inner dictionary, then the entry itself; later assignments only
            // overwrite.
            if (spkrLevels == null)
                //creating base dictionary for storing relative levels corresponding to
                //given Profile
                spkrLevels = new Dictionary<Profile, Dictionary<Speaker, double>>();

            if (!spkrLevels.ContainsKey(p))
                //creating data structure for storing relative levels corresponding to
                //given Profile
                spkrLevels.Add(p, new Dictionary<Speaker, double>());

            Dictionary<Speaker, double> levels = spkrLevels[p];
            if (!levels.ContainsKey(s))
                //if relative level data does not exist carrying the Speaker in question, create it.
                levels.Add(s, value);
            else
                //modify already existing data
                levels[s] = value;
        }
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, and null until a trim is set; changes made by
    /// callers show up here.
    /// </summary>
    public Dictionary<Profile, Dictionary<Speaker, double>> GetSpkrLevels()
    {
        return spkrLevels;
    }
}

public sealed partial class MeasResults
{
    /// <summary>
    /// The wrapped store: every level accessor and Add below forwards to it.
    /// </summary>
    BaseMeasurements b;
    public BaseMeasurements Base
    {
        get { return b; }
    }

    Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> combinedResults = null;

    public double get_RefLevelOffset(Profile p)
    {
        return b.get_RefLevelOffset(p);
    }
    public void set_RefLevelOffset(Profile p, double value)
    {
        b.set_RefLevelOffset(p, value);
    }
    public Dictionary<Profile, double> GetRefLevelOffset()
    {
        return b.GetRefLevelOffset();
    }

    public double get_RefLevel(Profile p)
    {
        return b.get_RefLevel(p);
    }
    public void set_RefLevel(Profile p, double value)
    {
        b.set_RefLevel(p, value);
    }
    public Dictionary<Profile, double> GetRefLevel()
    {
        return b.GetRefLevel();
    }

    //relative levels
    [System.Runtime.CompilerServices.IndexerName("SpkrLevel")]
    public double this[Profile p, Speaker s]
    {
        get { return b[p, s]; }
        set { b[p, s] = value; }
    }

    public Dictionary<Profile, Dictionary<Speaker, double>> GetSpkrLevels()
    {
        return b.GetSpkrLevels();
    }

    public MeasResults(BaseMeasurements b)
    {
        this.b = b;
    }

    public unsafe void Add(MeasurementInfo info, CCurve* nptr)
    {
        b.Add(info, nptr);
    }

    public void Add(MeasurementInfo info, MeasurementCurve curve)
    {
        b.Add(info, curve);
    }

    public Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> GetCombinedResults()
    {
        return combinedResults;
    }

    /// <summary>
    /// Uses the speaker of the first stored entry, in dictionary order and from any profile, and
    /// counts entries whose profile is p and whose speaker is that same speaker. For example, with
    /// entries (P1,L), (P1,L), (P1,R), s is L and P1 yields 2; a p where that speaker was never
    /// measured yields 0.
    /// </summary>
    public uint GetNumPositionsForProfile(Profile p)
    {
        Speaker s = null;
        uint positionCount = 0;
        foreach (KeyValuePair<MeasurementInfo, MeasurementCurve> kvp in b.GetOriginalSpeakerMeasurements())
        {
            // Casting to object compares references and bypasses any == defined on Speaker or
            // Profile.
            if ((object)s == null)
                s = kvp.Key.getSpeaker();
            if ((object)kvp.Key.getProfile() == (object)p && (object)kvp.Key.getSpeaker() == (object)s)
                ++positionCount;
        }
        return positionCount;
    }

    /// <summary>
    /// Matches profile and speaker by reference, and returns the stored curve objects themselves in
    /// a new list.
    /// </summary>
    public List<MeasurementCurve> GetIndividualMeasurements(Profile p, Speaker s)
    {
        List<MeasurementCurve> l = new List<MeasurementCurve>();
        foreach (KeyValuePair<MeasurementInfo, MeasurementCurve> kvp in b.GetOriginalSpeakerMeasurements())
        {
            if ((object)kvp.Key.getProfile() == (object)p && (object)kvp.Key.getSpeaker() == (object)s)
                l.Add(kvp.Value);
        }
        return l;
    }

    /// <summary>
    /// Combine runs first. Offsets are calculated only when no trims exist, so trims loaded from a
    /// file are kept, and balancing runs in every case.
    /// </summary>
    public void CombineAndBalance(IWin32Window parent, Processor proc)
    {
        Combine(proc);
        if (b.GetSpkrLevels() == null)
            CalculateOffsets(parent, proc);
        BalanceUsingOffsets();
    }
}

public class BaseTargetInfo : ICloneable
{
    protected Dictionary<Profile, TargetCustomizationInfo> targetCustomizations = null;

    protected BaseTargetInfo() { }

    public Dictionary<Profile, TargetCustomizationInfo> TargetCustomizations
    {
        get
        {
            return targetCustomizations;
        }
        set
        {
            targetCustomizations = value;
        }
    }

    public virtual object CloneObject()
    {
        return Clone();
    }

    /// <summary>
    /// The explicit interface method goes through the virtual CloneObject, so a subclass decides
    /// the type that ICloneable.Clone returns.
    /// </summary>
    object ICloneable.Clone()
    {
        return CloneObject();
    }

    /// <summary>
    /// This is non-virtual, so a call through a BaseTargetInfo reference always builds a
    /// BaseTargetInfo.
    /// </summary>
    public BaseTargetInfo Clone()
    {
        BaseTargetInfo value = new BaseTargetInfo();
        value.targetCustomizations = Helper.CloneSimpleDictionary<Profile, TargetCustomizationInfo>(targetCustomizations);
        return value;
    }
}
