using System;
using System.Windows.Forms;

namespace ProcessorLib
{
    sealed class SP141117 : stereo_preamp_and_integrated_amp_base
    {
        /// <summary>
        /// Private constructor to enforce the convention for the name
        /// property to be the processor display name.
        /// </summary>
        private SP141117()
        {
            // Selects the two-command path for disabling processing in getArcModeEnterCommand.
            stereo_amp_or_preamp = true;
        }

        /// <summary>
        /// Get the processor's "Display", "Easy to read" or "Friendly" name.
        /// This value is used for dynamic filter loading and for trying
        /// to match a found processor with a processor in the filter list.
        /// The Name should match one of the regex rules in the processors.xml
        /// file that is packaged in the filters* file.
        /// 
        /// The value is used for display purposes.
        /// </summary>
        public override string Name
        {
            get
            {
                // Must keep matching a processors.xml regex, or this processor will not be found
                // or loaded.
                return "STR Pre-Amplifier";
            }
        }

        public override string Model
        {
            get
            {
                return "SP141117";
            }
        }

        /// <summary>
        /// The name of this package of firmware.
        /// </summary>
        public override string PackageName
        {
            get
            {
                return "SP141117";
            }
        }

        /// <summary>
        /// Override this to provide the firmware ProductCode
        /// </summary>
        public override UInt32 ProductCode
        {
            get
            {
                // Product code 9 identifies the preamp firmware; SA141117 uses 10, so the two must
                // not collide.
                return 9;
            }
        }

        /// <summary>
        /// Override this to provide the firmware version.
        /// </summary>
        public override UInt32 PackageVersion
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// The only instance, since the constructor is private; getFamily returns this object.
        /// </summary>
        public static readonly SP141117 singleton = new SP141117();
    }
}
