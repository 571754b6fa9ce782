using System;

namespace ProcessorLib
{
    /// <summary>
    /// For processors to show what speaker types, target curves, and speaker combinations
    /// are supported by this processor's version of AutoMicUI
    /// </summary>
    public abstract class Speaker
    {
        /// <summary>
        /// Speaker name, 
        ///   such as "Left", "Right", "Center", "Left Surround", "Right Surround", "Left Rear", "Right Rear", "Surround", "Rear", "Left Height", "Right Height", "Left Height Surround", "Right Height Surround", "Subwoofer"
        /// Use this speaker name with AUTOMIC.SPEAKER and the normal word-separating convention explained in the Using the AutoMic UI section.
        /// </summary>
        public abstract String Name { get; }

        /// <summary>
        /// Used for ouput devices, sub name 
        ///   such as "MC" to differentiate between a normal subwoofer
        /// </summary>
        public abstract String SubName { get; }

        /// <summary>
        /// Colour used to draw this speaker; nothing in the program reads it.
        /// </summary>
        public abstract System.Drawing.Color Color { get; }

        /// <summary>
        /// Whether this is a subwoofer or not
        /// </summary>
        public abstract bool IsSub { get; }

        /// <summary>
        /// Whether this is a subwoofer or a speaker that requires special consideration re M23
        /// </summary>
        public enum ExtraOptConfig
        {
            /// <summary>
            /// Sub and PoweredWoofer separate woofer handling from an ordinary Speaker for the
            /// extra options; nothing in the program branches on them.
            /// </summary>
            Sub, Speaker, PoweredWoofer
        };
        public abstract ExtraOptConfig OptCnfg { get; }

        /// <summary>
        /// The supported sensitivity levels.
        /// The first item indicates the low end of the range.
        /// The second item indicates the high end of the range.
        /// If the two are the same the sensitivity level is constant.
        /// </summary>
        public abstract System.Tuple<double, double> SensitivityRange { get; }

        /// <summary>
        /// whether this speaker is to be measured with the traditional measurement method.
        /// </summary>
        public abstract bool IsTraditionalMeasurement { get; }

        /// <summary>
        /// The speaker combinations this speaker is a part of -
        ///   keep in mind that the combination is named slightly differently here than above,
        ///   in that the first letter of the second word (if any) is capped rather than lower case
        /// </summary>
        public abstract SpeakerCombination Combination { get; }

        #region extra
        /// <summary>
        /// Lists and combo boxes show a speaker by its Name, so Name should never be null.
        /// </summary>
        public override string ToString()
        { return Name; }
        #endregion
    }

    /// <summary>
    /// For processors to show what target curves are supported by this processor's version of AutoMicUI
    /// </summary>
    public abstract class Profile
    {
        /// <summary>
        ///  such as Flat in Cinema, which can be referred to as Flat
        /// </summary>
        public abstract String Name { get; }

        #region extra
        /// <summary>
        /// A profile displays as its Name, like Speaker.
        /// </summary>
        public override string ToString()
        { return Name; }
        #endregion
    }
}
