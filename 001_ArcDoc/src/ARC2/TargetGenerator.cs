using System;
using System.Collections.Generic;
using ProcessorLib;

namespace ARC2
{
    /// <summary>
    /// Makes, from the combined (balanced) measurements and each profile's target customisation,
    /// two curves per speaker on the frequencies of its measurement:
    /// - the post-bass-manager curve: the measurement through the bass manager's filter for the
    ///   speaker (none for a full-range speaker; a Butterworth high-pass at the crossover of the
    ///   order customised, 2nd order when AUTO, for a crossed-over speaker (SpkrInfo.Q is the
    ///   bass manager's low-pass Q, written as LPQ, not the high-pass's); a 4th-order Linkwitz-Riley
    ///   low-pass at the crossover, and the sub's own high-pass when it has an order (AUTO: 2nd
    ///   order at 40 Hz, as ReadSubInfo reads it back), for a sub);
    /// - the target: the profile's reference level through the same filter, plus the room gain
    ///   (a low shelf of RoomGain dB, half of it at RoomGainCornerHz) for subs and full-range
    ///   speakers, inside the EQ range; outside it the target is the post-bass-manager curve, so
    ///   nothing is corrected there.
    /// The EQ range runs from the model's lowest EQ frequency (for a sub at least its
    /// MinSubEqFreq, for a crossed-over speaker at least an octave below its crossover) to the
    /// customisation's MaxEqFs (the model's highest EQ frequency when 0 or above it).
    /// A speaker whose combination is switched off (SPKR_OFF_CROSSOVER) gets neither curve; a
    /// speaker the customisation does not name is taken as full range.
    /// </summary>
    public sealed class TargetGenerator
    {
        public const double RoomGainCornerHz = 100.0;

        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> measurements;
        Dictionary<Profile, TargetCustomizationInfo> custInfo;
        EqCaps caps;
        Dictionary<Profile, double> refLevel;
        // The offset moves the device's calibration level, not the curves.
        Dictionary<Profile, double> refLevelOffset;

        public TargetGenerator(Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> measurements,
            Dictionary<Profile, TargetCustomizationInfo> custInfo, EqCaps caps,
            Dictionary<Profile, double> refLevel, Dictionary<Profile, double> refLevelOffset)
        {
            this.measurements = measurements;
            this.custInfo = custInfo;
            this.caps = caps;
            this.refLevel = refLevel;
            this.refLevelOffset = refLevelOffset;
        }

        public Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> GenerateTargets()
        {
            return Generate(true);
        }

        public Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> GeneratePostBassManagerCurves()
        {
            return Generate(false);
        }

        unsafe Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> Generate(bool target)
        {
            Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> result = new Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>>();
            if (measurements == null)
                return result;
            foreach (KeyValuePair<Profile, Dictionary<Speaker, MeasurementCurve>> byP in measurements)
            {
                TargetCustomizationInfo tci = null;
                if (custInfo != null)
                    custInfo.TryGetValue(byP.Key, out tci);
                double level = 0;
                if (refLevel != null)
                    refLevel.TryGetValue(byP.Key, out level);

                Dictionary<Speaker, MeasurementCurve> byS = new Dictionary<Speaker, MeasurementCurve>();
                result.Add(byP.Key, byS);
                foreach (KeyValuePair<Speaker, MeasurementCurve> kvp in byP.Value)
                {
                    CCurve* m = kvp.Value.GetCurve();
                    if (m == null)
                        continue;
                    Speaker s = kvp.Key;
                    SpeakerCombination comb = s.Combination;
                    bool named = (tci != null) && tci.contains(comb);
                    uint xo = named ? tci.get_Crossover(comb) : TargetCustomizationInfo.SPKR_OFF_CROSSOVER;
                    if (named && xo == TargetCustomizationInfo.SPKR_OFF_CROSSOVER)
                        continue;

                    double lo = caps.absMinEqFreq;
                    double hi = double.MaxValue;
                    if (caps.absMaxEqFreq > 0)
                        hi = caps.absMaxEqFreq;
                    if (tci != null && tci.MaxEqFs > 0)
                        hi = Math.Min(hi, tci.MaxEqFs);
                    double roomGain = (tci != null) ? tci.RoomGain : 0;

                    // the filter: order of a high-pass and of a low-pass (0 = none), and their
                    // frequencies
                    int hpOrder = 0, lpOrder = 0;
                    double hpFreq = 0, lpFreq = 0;
                    if (s.IsSub)
                    {
                        if (named)
                        {
                            lpOrder = 4;
                            lpFreq = xo;
                            SubInfo si;
                            if (TryGetSubInfo(tci, comb, out si))
                            {
                                // AUTO is the 2nd-order high-pass at 40 Hz that ReadSubInfo reads it as.
                                if (si.Order == SubInfo.ORDER.AUTO)
                                {
                                    si.Order = SubInfo.ORDER.O_2ND;
                                    si.HpFreq = 40;
                                }
                                if (si.Order > SubInfo.ORDER.FLAT && si.Order < SubInfo.ORDER.LAST && si.HpFreq > 0)
                                {
                                    hpOrder = (int)(si.Order - SubInfo.ORDER.FLAT);
                                    hpFreq = si.HpFreq;
                                }
                                lo = Math.Max(lo, si.MinSubEqFreq);
                            }
                        }
                    }
                    else if (named && !IsFullRange(tci, comb))
                    {
                        SpkrInfo info = new SpkrInfo(Module1.invSqrtTwo, SpkrInfo.ORDER.AUTO);
                        try
                        {
                            info = tci[comb];
                        }
                        catch (KeyNotFoundException)
                        {
                        }
                        hpOrder = (info.hpOrder == SpkrInfo.ORDER.AUTO || info.hpOrder >= SpkrInfo.ORDER.LAST) ? 2 : (int)info.hpOrder;
                        hpFreq = xo;
                        lo = Math.Max(lo, xo * 0.5);
                        roomGain = 0;
                    }

                    CCurve* c = CCurve.CreateOnGrid(m);
                    for (int i = 0; i < c->freqs.count; i++)
                    {
                        double f = c->freqs.data[i];
                        double filter = 0;
                        if (hpOrder > 0)
                            filter += HighPassDb(f, hpFreq, hpOrder);
                        if (lpOrder > 0)
                            filter += HighPassDb(lpFreq * lpFreq / f, lpFreq, lpOrder);
                        double postBm = m->mags.data[i] + filter;
                        if (target && f >= lo && f <= hi)
                            c->mags.data[i] = level + filter + roomGain / (1.0 + (f / RoomGainCornerHz) * (f / RoomGainCornerHz));
                        else
                            c->mags.data[i] = postBm;
                    }
                    byS.Add(s, new MeasurementCurve(c));
                }
            }
            return result;
        }

        /// <summary>
        /// The magnitude, in dB, at f of a high-pass at fc of the given order: a first-order
        /// section when the order is odd, then second-order sections of Q 1/sqrt(2). At fc / f it
        /// is the matching low-pass.
        /// </summary>
        static double HighPassDb(double f, double fc, int order)
        {
            double x = f / fc;
            double x2 = x * x;
            double db = 0;
            if (order % 2 == 1)
                db += 10.0 * Math.Log10(x2 / (1.0 + x2));
            for (int k = 0; k < order / 2; k++)
                db += 10.0 * Math.Log10(x2 * x2 / ((1.0 - x2) * (1.0 - x2) + x2 / (Module1.invSqrtTwo * Module1.invSqrtTwo)));
            return db;
        }

        static bool IsFullRange(TargetCustomizationInfo tci, SpeakerCombination comb)
        {
            try
            {
                return tci.get_IsFullRange(comb);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        static bool TryGetSubInfo(TargetCustomizationInfo tci, SpeakerCombination comb, out SubInfo si)
        {
            try
            {
                si = tci.get_SubInfo(comb);
                return true;
            }
            catch (KeyNotFoundException)
            {
                si = new SubInfo();
                return false;
            }
        }
    }
}
