using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using ARC2;
using CGraph;
using ProcessorLib;

/// <summary>
/// Holds per-profile measurements and the equalizer capabilities, and the speaker combinations
/// measured in each profile; answers the target dialogs (AutoDetector) from them. The curves last
/// handed to a dialog's graph are kept here, as the graph points into their memory.
/// </summary>
public class AutoCrossover : AutoDetector
{
    Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> measurements;
    Dictionary<Profile, List<SpeakerCombination>> spkrList;
    EqCaps caps;
    Dictionary<Speaker, MeasurementCurve> lastPostBassManagerMeasurements;
    Dictionary<Speaker, MeasurementCurve> lastTargets;

    public AutoCrossover(Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> aMeasurements, EqCaps aCaps)
    {
        measurements = aMeasurements;
        caps = aCaps;
        spkrList = new Dictionary<Profile, List<SpeakerCombination>>();
        foreach (KeyValuePair<Profile, Dictionary<Speaker, MeasurementCurve>> byP in measurements)
        {
            spkrList.Add(byP.Key, new List<SpeakerCombination>());
            foreach (Speaker s in byP.Value.Keys)
                if (!spkrList[byP.Key].Contains(s.Combination))
                    spkrList[byP.Key].Add(s.Combination);
        }
    }

    /// <summary>
    /// The speaker combinations measured, per profile.
    /// </summary>
    public Dictionary<Profile, List<SpeakerCombination>> SpkrList
    {
        get { return spkrList; }
    }

    /// <summary>
    /// Frequency ceiling, in Hz, shared by all instances: a roll-off is looked for below it.
    /// </summary>
    static uint AbsMaxEqFs = 5000;

    /// <summary>
    /// The measured, post-bass-manager and target curves of the combination's speakers in the
    /// profile under cust; false when the profile has none of them measured.
    /// </summary>
    public bool getCurveData(IWin32Window parent, Profile profile, SpeakerCombination speaker, TargetCustomizationInfo cust, double refLevel, ref List<CurveData> data)
    {
        Dictionary<Speaker, MeasurementCurve> measured = Measured(profile, speaker);
        if (measured.Count == 0)
            return false;
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> m = new Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> { { profile, measured } };
        TargetGenerator tg = new TargetGenerator(m, new Dictionary<Profile, TargetCustomizationInfo> { { profile, cust } },
            caps, new Dictionary<Profile, double> { { profile, refLevel } }, null);
        lastPostBassManagerMeasurements = tg.GeneratePostBassManagerCurves()[profile];
        lastTargets = tg.GenerateTargets()[profile];
        data = new List<CurveData>();
        foreach (Speaker s in measured.Keys)
        {
            MeasurementCurve c;
            Controller.ArcController.AddCurve(data, measured[s], Color.Blue);
            if (lastPostBassManagerMeasurements.TryGetValue(s, out c))
                Controller.ArcController.AddCurve(data, c, Color.LightSkyBlue);
            if (lastTargets.TryGetValue(s, out c))
                Controller.ArcController.AddCurve(data, c, Color.Green);
        }
        return true;
    }

    /// <summary>
    /// For each combination measured in the profile (not switched off in dest): its crossover,
    /// the valid one nearest its measured roll-off, where it falls 3 dB below refLevel (the lower
    /// one of a speaker, the upper one of a sub). A speaker rolling off below every valid
    /// crossover is full range, at the nearest of extendedFullRangeValues, when they are given.
    /// </summary>
    public bool autoDetect(IWin32Window parent, Profile profile, List<uint> validCrossoverRange, List<uint> extendedFullRangeValues, TargetCustomizationInfo dest, double refLevel)
    {
        List<SpeakerCombination> combinations;
        if (!spkrList.TryGetValue(profile, out combinations))
            return false;
        foreach (SpeakerCombination comb in combinations)
        {
            if (dest.contains(comb) && dest.get_Crossover(comb) == TargetCustomizationInfo.SPKR_OFF_CROSSOVER)
                continue;
            Dictionary<Speaker, MeasurementCurve> measured = Measured(profile, comb);
            if (measured.Count == 0)
                continue;
            double rollOff = comb.IsSub ? double.MaxValue : 0;
            foreach (MeasurementCurve c in measured.Values)
                rollOff = comb.IsSub ? Math.Min(rollOff, RollOff(c, true, refLevel)) : Math.Max(rollOff, RollOff(c, false, refLevel));
            bool fullRange = !comb.IsSub && extendedFullRangeValues != null && extendedFullRangeValues.Count > 0 && rollOff < validCrossoverRange.Min();
            dest.set_Crossover(comb, Nearest(fullRange ? extendedFullRangeValues : validCrossoverRange, rollOff));
            if (!comb.IsSub)
                dest.set_IsFullRange(comb, fullRange);
        }
        return true;
    }

    Dictionary<Speaker, MeasurementCurve> Measured(Profile profile, SpeakerCombination comb)
    {
        Dictionary<Speaker, MeasurementCurve> result = new Dictionary<Speaker, MeasurementCurve>();
        Dictionary<Speaker, MeasurementCurve> byS;
        if (measurements.TryGetValue(profile, out byS))
            foreach (KeyValuePair<Speaker, MeasurementCurve> kvp in byS)
                if (kvp.Key.Combination == comb && kvp.Value != null)
                    result.Add(kvp.Key, kvp.Value);
        return result;
    }

    /// <summary>
    /// From the middle of the curve's level band outwards (down for a speaker, up, below
    /// AbsMaxEqFs, for a sub), the last frequency before it falls 3 dB below level.
    /// </summary>
    static unsafe double RollOff(MeasurementCurve curve, bool isSub, double level)
    {
        CCurve* c = curve.GetCurve();
        double start = isSub ? Math.Sqrt(MeasResults.SubLevelBandLow * MeasResults.SubLevelBandHigh) : Math.Sqrt(MeasResults.SpeakerLevelBandLow * MeasResults.SpeakerLevelBandHigh);
        double rollOff = start;
        for (int j = 0; j < c->freqs.count; j++)
        {
            int i = isSub ? j : c->freqs.count - 1 - j;
            double f = c->freqs.data[i];
            if (isSub ? (f < start) : (f > start))
                continue;
            if (c->mags.data[i] < level - 3 || f > AbsMaxEqFs)
                break;
            rollOff = f;
        }
        return rollOff;
    }

    static uint Nearest(List<uint> values, double f)
    {
        uint best = values[0];
        foreach (uint v in values)
            if (Math.Abs(Math.Log(v / f)) < Math.Abs(Math.Log(best / f)))
                best = v;
        return best;
    }
}
