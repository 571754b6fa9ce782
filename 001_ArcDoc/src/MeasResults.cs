using System;
using System.Collections.Generic;
using ProcessorLib;
using System.Windows.Forms;

/// <summary>
/// Combining and balancing: one curve per profile and speaker from all listening positions, the
/// speakers' levels against the profile's reference level, and the combined curves moved by them.
/// </summary>
public sealed partial class MeasResults
{
    /// <summary>
    /// The level, in dB, that reference volume plays at; a profile's reference level offset is
    /// how far its measured reference level lies from it.
    /// </summary>
    public const double NominalRefLevel = 75.0;

    // The bands, in Hz, whose average level is a speaker's level.
    public const double SpeakerLevelBandLow = 500.0;
    public const double SpeakerLevelBandHigh = 2000.0;
    public const double SubLevelBandLow = 40.0;
    public const double SubLevelBandHigh = 80.0;

    /// <summary>
    /// Replaces the combined results: for each profile and speaker measured, the power average of
    /// its positions' magnitudes on the frequencies of its first position. The original
    /// measurements are not changed.
    /// </summary>
    public unsafe void Combine(Processor proc)
    {
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> results = new Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>>();
        Dictionary<MeasurementInfo, MeasurementCurve> originals = b.GetOriginalSpeakerMeasurements();
        if (originals != null)
            foreach (KeyValuePair<MeasurementInfo, MeasurementCurve> kvp in originals)
            {
                Profile p = kvp.Key.getProfile();
                Speaker s = kvp.Key.getSpeaker();
                Dictionary<Speaker, MeasurementCurve> byS;
                if (!results.TryGetValue(p, out byS))
                {
                    byS = new Dictionary<Speaker, MeasurementCurve>();
                    results.Add(p, byS);
                }
                if (byS.ContainsKey(s))
                    continue;

                List<MeasurementCurve> curves = new List<MeasurementCurve>();
                foreach (MeasurementCurve c in GetIndividualMeasurements(p, s))
                    if (c != null && c.GetCurve() != null)
                        curves.Add(c);
                if (curves.Count == 0)
                    continue;

                CCurve* combined = CCurve.CreateOnGrid(curves[0].GetCurve());
                for (int i = 0; i < combined->freqs.count; i++)
                {
                    double f = combined->freqs.data[i];
                    double power = 0;
                    foreach (MeasurementCurve c in curves)
                        power += Math.Pow(10.0, CCurve.MagnitudeAt(c.GetCurve(), f) / 10.0);
                    combined->mags.data[i] = 10.0 * Math.Log10(power / curves.Count);
                }
                byS.Add(s, new MeasurementCurve(combined));
            }
        combinedResults = results;
    }

    /// <summary>
    /// The average level of a curve over the speaker's level band (the sub band for subwoofers);
    /// a curve with no point in the band gives its level at the band's middle.
    /// </summary>
    public static unsafe double BandLevel(MeasurementCurve curve, bool isSub)
    {
        double lo = isSub ? SubLevelBandLow : SpeakerLevelBandLow;
        double hi = isSub ? SubLevelBandHigh : SpeakerLevelBandHigh;
        CCurve* c = curve.GetCurve();
        double sum = 0;
        int n = 0;
        for (int i = 0; i < c->freqs.count; i++)
            if (c->freqs.data[i] >= lo && c->freqs.data[i] <= hi)
            {
                sum += c->mags.data[i];
                n++;
            }
        if (n == 0)
            return CCurve.MagnitudeAt(c, Math.Sqrt(lo * hi));
        return sum / n;
    }

    /// <summary>
    /// For each profile combined: each speaker's level in its band; the reference level, the
    /// average level of the model's reference speakers (of all non-sub speakers when the profile
    /// has none of them, of all speakers when it has only subs); its offset from NominalRefLevel;
    /// and each speaker's level trim, the reference level less its own, so that the trimmed
    /// speaker plays at the reference level.
    /// </summary>
    public void CalculateOffsets(IWin32Window parent, Processor proc)
    {
        if (combinedResults == null)
            return;
        EqCaps caps = proc.getCaps();
        foreach (KeyValuePair<Profile, Dictionary<Speaker, MeasurementCurve>> byP in combinedResults)
        {
            if (byP.Value.Count == 0)
                continue;
            Dictionary<Speaker, double> levels = new Dictionary<Speaker, double>();
            foreach (KeyValuePair<Speaker, MeasurementCurve> kvp in byP.Value)
                levels.Add(kvp.Key, BandLevel(kvp.Value, kvp.Key.IsSub));

            double sum = 0;
            int n = 0;
            if (caps.speakers_for_reference_level != null)
                foreach (Speaker s in caps.speakers_for_reference_level)
                    if (levels.ContainsKey(s))
                    {
                        sum += levels[s];
                        n++;
                    }
            if (n == 0)
                foreach (KeyValuePair<Speaker, double> kvp in levels)
                    if (!kvp.Key.IsSub)
                    {
                        sum += kvp.Value;
                        n++;
                    }
            if (n == 0)
                foreach (KeyValuePair<Speaker, double> kvp in levels)
                {
                    sum += kvp.Value;
                    n++;
                }
            double refLevel = sum / n;

            b.set_RefLevel(byP.Key, refLevel);
            b.set_RefLevelOffset(byP.Key, refLevel - NominalRefLevel);
            foreach (KeyValuePair<Speaker, double> kvp in levels)
                b[byP.Key, kvp.Key] = refLevel - kvp.Value;
        }
    }

    /// <summary>
    /// Moves each combined curve by its speaker's level trim, so every speaker sits at its
    /// profile's reference level; a speaker with no trim stays as it is.
    /// </summary>
    public unsafe void BalanceUsingOffsets()
    {
        Dictionary<Profile, Dictionary<Speaker, double>> trims = b.GetSpkrLevels();
        if (combinedResults == null || trims == null)
            return;
        foreach (KeyValuePair<Profile, Dictionary<Speaker, MeasurementCurve>> byP in combinedResults)
        {
            Dictionary<Speaker, double> byS;
            if (!trims.TryGetValue(byP.Key, out byS))
                continue;
            foreach (KeyValuePair<Speaker, MeasurementCurve> kvp in byP.Value)
            {
                double trim;
                if (!byS.TryGetValue(kvp.Key, out trim))
                    continue;
                CCurve* c = kvp.Value.GetCurve();
                for (int i = 0; i < c->mags.count; i++)
                    c->mags.data[i] += trim;
            }
        }
    }
}
