using System;

namespace ProcessorLib
{
    /// <summary>
    /// For processors to show what speaker combinations are supported by this processor's
    /// version of AutoMicUI
    /// </summary>
    public abstract class SpeakerCombination
    {
        /// <summary>
        ///  such as "Front", "Surround", "Rear", "All Height", or "Subwoofer"
        ///   First letter of each word is capitalized, and the first word is AFTER the speaker names
        ///   for example "Left Front"
        /// </summary>
        public abstract String Name { get; }

        /// <summary>
        /// Whether this combination is a subwoofer (all subs in one configuration) or not.
        /// </summary>
        public abstract bool IsSub { get; }
        #region extra
        /// <summary>
        /// Displays as Name, like Speaker and Profile.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
        #endregion
    }
}
