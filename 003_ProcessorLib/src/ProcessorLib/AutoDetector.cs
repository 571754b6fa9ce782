using System.Collections.Generic;
using System.Windows.Forms;
using CGraph;

#region interfaces

namespace ProcessorLib
{
    /// <summary>
    /// Describes an interface that encapulates the partial or full level query process
    /// </summary>
    public interface AutoDetector
    {
        /// <summary>
        /// Calls the level query process
        /// </summary>
        /// <param name="parent">The parent control</param>
        /// <param name="profile">The profile of the processor</param>
        /// <param name="speaker">The speaker combination</param>
        /// <param name="cust">A set of pre-determined customization values</param>
        /// <param name="data">The resulting curve data</param>
        /// <returns>TRUE is the query succeeded, false when it was aborted, throws an exception when a serious connection problem occurs.</returns>
        bool getCurveData(IWin32Window parent, Profile profile, SpeakerCombination speaker,  TargetCustomizationInfo cust, double refLevel, ref List<CurveData> data);

        /// <summary>
        /// Calls the level query process
        /// </summary>
        /// <param name="parent">The parent control</param>
        /// <param name="profile">The profile of the processor</param>
        /// <param name="validCrossoverRange">the valid crossover frequencies</param>
        /// <param name="dest">The location where the software deposits the parameters that it has autodetected</param>
        /// <param name="refLevel">The reference or target output level</param>
        /// <returns>TRUE if the query succeeded, FALSE when it was aborted, or throws an exception when a serious connection problem occurs.</returns>
        bool autoDetect(IWin32Window parent, Profile profile, List<uint> validCrossoverRange, List<uint> extendedFullRangeValues, TargetCustomizationInfo dest, double refLevel);
    }

}

#endregion
