using System.Collections.Generic;
using ProcessorLib;

/// <summary>
/// Holds per-profile measurements and the equalizer capabilities; the speaker list and post
/// bass-manager measurements are not set by the constructor.
/// </summary>
public class AutoCrossover
{
    Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> measurements;
    Dictionary<Profile, List<SpeakerCombination>> spkrList;
    EqCaps caps;
    Dictionary<Speaker, MeasurementCurve> lastPostBassManagerMeasurements;

    public AutoCrossover(Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> aMeasurements, EqCaps aCaps)
    {
        measurements = aMeasurements;
        caps = aCaps;
    }

    /// <summary>
    /// Frequency ceiling, in Hz, shared by all instances.
    /// </summary>
    static uint AbsMaxEqFs = 5000;
}
