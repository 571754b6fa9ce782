/*
 * Groups command objects for one amplifier family and the helpers that use them.
 * StaticHelper_STR_PREAMP holds shared static commands, each with a command string, a query string
 * and a progress message. The firmware class passes PwrOn and PwrOff to the base constructor.
 * add_eq_helper packs equalizer coefficients into a byte buffer the caller supplies. Its offset
 * carries over between add_eq calls, so each call's bytes land right after the previous call's.
 * STR_GetRefLevelCommand sends a query and keeps the text after the echoed prefix.
 */
using System;
using System.Collections.Generic;

namespace ProcessorLib
{
    class StaticHelper_STR_PREAMP
    {
        public static CommandHelper ArcDis = new CommandHelper("CTRL0", "CTRL?", "Releasing exclusive control...");
        public static CommandHelper ArcEn = new CommandHelper("CTRL1", "CTRL?", "Acquiring exclusive control...", 1000);
        public static Command ArcProcessingDis_pw = new PreDelayCommand(0, "ARCEN0", "ARCEN?", "ARC0", "Preparing for measurement...");
        public static Command ArcProcessingDis_1 = new CommandHelper("ARCMEN0", "ARCMEN?", "Disabling ARC EQ...");
        public static Command ArcProcessingDis_2 = new CommandHelper("ARCPRC0", "ARCPRC?", "Disabling processing...");
        public static Command ArcProcessingEn_1 = new CommandHelper("ARCMEN1", "ARCMEN?", "Enabling ARC EQ...");
        public static Command ArcProcessingEn_2 = new CommandHelper("ARCPRC1", "ARCPRC?", "Enabling processing...");
        /// <summary>
        /// The power commands use RepeatedCommandHelper with 500 as the final argument, unlike the
        /// plain CommandHelper entries above.
        /// </summary>
        public static CommandHelper PwrOn = new RepeatedCommandHelper("Z1POW1", "Z1POW?", "Powering on...", 500);
        public static CommandHelper PwrOff = new RepeatedCommandHelper("Z1POW0", "Z1POW?", "Powering off...", 500);
    }
    class stereo_preamp_and_integrated_amp_base_firmware : BaseProcessorFirmware
    {
        public stereo_preamp_and_integrated_amp_base_firmware(string name, uint prodCode, uint packageVer, string packageName)
            : base(name, prodCode, packageVer, packageName, StaticHelper_STR_PREAMP.PwrOn, StaticHelper_STR_PREAMP.PwrOff)
        {
        }
        public override List<Command> getSerializationCommands(Dictionary<string, string> @params)
        {
            // Null rather than an empty list, so code that iterates the result needs a null check
            // first.
            return null;
        }
        public override List<Command> getSerializationQueries(Dictionary<string, string> @params)
        {
            return null;
        }
    }
    class add_eq_helper
    {
        public add_eq_helper(stereo_preamp_and_integrated_amp_base @base, SystemEq eq, byte[] outBytes)
        {
            this.@base = @base;
            this.eq = eq;
            this.outBytesOffset = 0;
            this.outBytes = outBytes;
        }
		public bool add_eq(Profile p, Speaker s, Frequency f)
        {
            // With no channel EQ for this profile, speaker and frequency, default biquads are
            // written instead. There are filterBiquadCount of them, so this slot still fills that
            // many biquads' worth of coefficients.
            ChanEq engineEq = this.eq.TryGetChanEq(p, s, f);

            UniFiBasePrivate.UniFiBaseChanEq eq;
            if(engineEq == null)
            {
                eq = new UniFiBasePrivate.UniFiBaseChanEq(
                    (int)@base.filterBiquadCount(p, s, null));
            }
            else
            {
                // A gain factor of 1.0 with the restriction on keeps the channel's own gain, but
                // caps it at 2.0.
                eq = new UniFiBasePrivate.UniFiBaseChanEq(engineEq, 1.0, true);
            }
            foreach(UniFiBasePrivate.UniFiBaseBiquad bqd in eq.biquads)
            {
                uint[] uniFiCoeffs = bqd.GetCoeffs();
                for(int i = 0 ; i < uniFiCoeffs.Length; ++i)
                {
                    uint val = uniFiCoeffs[i];
                    // FillBytesLE writes val little-endian at the current offset, and its return
                    // value becomes the new offset. The offset is kept in the field, so the next
                    // add_eq call continues from there.
                    outBytesOffset = FormatHelper.FillBytesLE(outBytes, outBytesOffset, val);
                }
            }
            // True only when real EQ data was found; false means the default biquads were written.
            return engineEq != null;
		}
        private stereo_preamp_and_integrated_amp_base @base;
        private SystemEq eq;
        private uint outBytesOffset;
        private byte[] outBytes;
    }
    class STR_GetRefLevelCommand : CommandWithResult
    {
        public override string setter()
        {
            // Null: this command only queries and has no set form.
            return null;
        }
        public override string getter()
        {
            return @base + "?";
        }
        public override Result isRespOk(string response)
        {
            if (response.StartsWith(@base))
            {
                // The text after the prefix becomes the result; for example, prefix "X" and
                // response "X12" give "12". Any other response asks for a retry rather than
                // failing.
                resultstr = response.Substring(@base.Length, response.Length - @base.Length);
                return Result.OK;
            }
            return Result.RETRY;
        }
        public override string userDescription()
        {
            return description;
        }
        public override string result()
        {
            return resultstr;
        }
        private String @base;
        private String resultstr;
        private String description;
    }


}
