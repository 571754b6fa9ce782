using System.Collections.Generic;
using ProcessorLib;

namespace ARC2
{
    /// <summary>
    /// Wraps the target customisations (Base) as MeasResults wraps the measurements, with the
    /// curves generated from them; the curves stay null until GenerateTargets sets them.
    /// </summary>
    public sealed class Targets
    {
        BaseTargetInfo b;
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> targetCurves = null;
        Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> postBmCurves = null;

        public Targets(BaseTargetInfo b)
        {
            this.b = b;
        }

        public BaseTargetInfo Base
        {
            get { return b; }
        }

        public Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> TargetCurves
        {
            get { return targetCurves; }
            set { targetCurves = value; }
        }

        /// <summary>
        /// The combined measurements as they come out of the bass manager's filters.
        /// </summary>
        public Dictionary<Profile, Dictionary<Speaker, MeasurementCurve>> PostBmCurves
        {
            get { return postBmCurves; }
            set { postBmCurves = value; }
        }
    }
}
