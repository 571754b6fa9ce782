/*
 * Describes a family of USB subwoofers that share one measurement and upload scheme and differ
 * only in model name, bootloader name, application name and room EQ flash address, one static
 * instance per model. Measurement covers only the subwoofer in Config1 at five positions. Both
 * customization paths require a speaker list that holds Config1 alone. The upload packs the
 * biquads into bytes and wraps them in bootloader commands that enter programming, set the address
 * and size, send the data as hex and restart the application; the ARC commands switch the
 * application's mode through the same helpers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ProcessorLib
{
    /// <summary>
    /// Marked unsafe because the room EQ location is held as a flash_segment pointer; it is never
    /// dereferenced, only cast back to an address number in getUploadCommands.
    /// </summary>
    unsafe class usb_subs : base_profile
    {		
		/// <summary>
		/// The last argument is the flash address the model's room EQ is written to; getFamily
		/// lists these instances in declared order.
		/// </summary>
		public static usb_subs persona_sub = new usb_subs("Persona sub", "tencbl", "pstvsbl", (flash_segment *) 0xB580);
		
		public static usb_subs x850 = new usb_subs("X850", "x835bl", "x835vsbl", (flash_segment *) 0xA580);
		public static usb_subs prestige_1000SW = new usb_subs("PRESTIGE 1000SW", "x534bl", "v534bl", (flash_segment *) 0xA580);
		public static usb_subs prestige_2000SW = new usb_subs("PRESTIGE 2000SW", "pt525bein", "p525applein", (flash_segment *) 0xB580); //US
		public static usb_subs seismic_110 = new usb_subs("SEISMIC 110", "cab8bl", "cab8vsbl", (flash_segment *) 0xA480);
		public static usb_subs milenia_sub = new usb_subs("MILENIA", "ga10mbl", "ga10mvsbl", (flash_segment *) 0xA580);
		
        /// <summary>
        /// Returned by both Name and Model, so the display name and the model number are the same
        /// string.
        /// </summary>
        string model;
        string bootloader_name;
        /// <summary>
        /// Given to the exit-programming helper to restart the application in DEFAULT or ARC_MODE.
        /// </summary>
        string application_name;
        flash_segment *room_eq_segment;

        public usb_subs(
			string model,
			string bootloader_name,
			string application_name,
			flash_segment *room_eq_segment)
        {

            this.model = model;
            this.bootloader_name = bootloader_name;
            this.application_name = application_name;
            this.room_eq_segment = room_eq_segment;
        }

        /// <summary>
        /// Builds new lists on each call, so callers may change them without affecting later calls;
        /// with one rate, profile and speaker, the upload writes a single block of 10 biquads.
        /// </summary>
        public override EqCaps getCaps()
        {
            EqCaps caps = default(EqCaps);
            caps.biqCount = 10; //Max IIR count for one profile speaker combination for one channel
            caps.absMaxEqFreq = 400;
            caps.absMinEqFreq = 20;
            caps.sampleFs = new List<Frequency>();
            caps.sampleFs.Add(BasicFrequency.Fs3000);
            caps.profiles = new List<Profile>();
            caps.profiles.Add(BasicProfile.Config1);   
            caps.speakers = new List<Speaker>();
			caps.speakers.Add(BasicSpeaker.Subwoofer);
			caps.combinations = new List<SpeakerCombination>();
            caps.combinations.Add(BasicSpeakerCombination.Subwoofer);
            
            caps.chirpInfo.numberOfSamples = (UInt32)Math.Pow(2, 16); // 65536
            caps.chirpInfo.samplingFrequency = 48000;
            // With 65536 samples at 48000 Hz, f1 is 816000 / 65536, about 12.45 Hz, and f2 is
            // 48000 × 31569 / 65536, about 23121.8 Hz.
            caps.chirpInfo.f1 = 816000.0 / caps.chirpInfo.numberOfSamples;
            caps.chirpInfo.f2 = caps.chirpInfo.samplingFrequency * 31569.0 / caps.chirpInfo.numberOfSamples;
            caps.allowDynamicHighpass= false;

            caps.canMeasureWithArcOn = false;
            caps.canMeasureWithBassManagementOn = false;
            caps.levelBalanceMode = LEVEL_MODES.PARTIAL;
            
            return caps;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getPreMeasCommands(
            ref List<Command> preSetupCommands,
            ref PreMeasurementInfo info)
        {
            // Returns false and leaves both ref arguments as passed in.
            return false;
        }

        /// <summary>
        /// Shows no window: it returns true with subwoofer measurements in Config1 at positions 0
        /// to 4, and replaces setupCommands and context with an empty list and a new base context;
        /// parent and info are unused.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getMeasurementInfoFromUser(
            IWin32Window parent,
            ref List<MeasurementInfo> measurementList,
            ref List<Command> setupCommands,
            ref MeasurementContext context,
            PreMeasurementInfo info)
        {
            measurementList = new List<MeasurementInfo>();

            for (uint pos = 0; pos < 5; ++pos) {
                measurementList.Add(new base_measurement_info(this, BasicSpeaker.Subwoofer, BasicProfile.Config1, pos));
            }

            setupCommands = new List<Command>();
            context = new base_measurement_context();

            return true;
        }

        /// <summary>
        /// Any list other than Config1 alone throws ArgumentException before a window opens; the
        /// result is true only when the dialog closes with OK.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getTargetCustomizationInfoFromUser(
            IWin32Window parent,
            Dictionary<Profile, List<SpeakerCombination>> spkrList,
            AutoDetector autoDetector,
            ref Dictionary<Profile, TargetCustomizationInfo> custInfo,
            Dictionary<Profile, Double> refLevel,
            Dictionary<Profile, Double> refLevelOffset,
			Dictionary<Profile, Dictionary<Speaker, Double>> spkrLevels)
        {
            if (spkrList.ContainsKey(BasicProfile.Config1) && spkrList.Count == 1)
            {
				// A custInfo from the caller goes to the dialog as is; only a null one gets a
				// default Config1 entry with zero room gain, the 400 Hz maximum from the caps, the
				// model name and a default SubInfo.
				if(custInfo == null)
				{
	                custInfo = new Dictionary<Profile, TargetCustomizationInfo>();
	                TargetCustomizationInfo info = new TargetCustomizationInfo();
	                info.RoomGain = 0.0;
	                info.MaxEqFs = getCaps().absMaxEqFreq;
	                info.Name = Name;
	                SubInfo subinfo = new SubInfo();
	                info.set_SubInfo(BasicSpeakerCombination.Subwoofer, subinfo);
	                custInfo.Add(BasicProfile.Config1, info);
				}

                // The dialog's choices come from the virtual helpers below: crossovers from 120 to
                // 300 Hz, their labels and the high-pass orders.
                EvsaVioTargetCustomization custWin = new EvsaVioTargetCustomization(new EvsaVioTargetCustomization.Info(getCaps(), BasicProfile.Config1, BasicSpeaker.Subwoofer, null, GetValidCrossoverRangeWoofer(), get_crossover_strings_woofer(), get_hp_order(),true),
                    autoDetector,
                    custInfo,
                    refLevel,
					refLevelOffset,
					spkrLevels);
                Byte retVal;
                try
                {
                    retVal = (byte)(custWin.ShowDialog(parent) == DialogResult.OK ? 1 : 0);
                }
                finally
                {
                    // Disposed in finally, so the window is released even if ShowDialog throws.
                    custWin.Dispose();
                }
                return (retVal != 0);
            }
            else
            {
                throw new ArgumentException("Must include all profiles in the customization window");
            }
        }

        /// <summary>
        /// Unlike the dialog version, a new Config1 entry is always added, so a custInfo that
        /// already holds Config1 makes Dictionary.Add throw.
        /// </summary>
        public override void getAutoTargetCustomizationInfo(
            IWin32Window parent,
            Dictionary<Profile, List<SpeakerCombination>> spkrList, 
            AutoDetector autoDetector, 
            ref Dictionary<Profile, TargetCustomizationInfo> custInfo,
			Dictionary<Profile, double> refLevel)
        {
            if (spkrList.ContainsKey(BasicProfile.Config1) && spkrList.Count == 1)
            {
                if (custInfo == null)
                {
                    custInfo = new Dictionary<Profile, TargetCustomizationInfo>();
                }
                TargetCustomizationInfo info = new TargetCustomizationInfo();
                info.RoomGain = 0.0;
                info.MaxEqFs = getCaps().absMaxEqFreq;
                info.Name = Name;
                SubInfo subinfo = new SubInfo();
                info.set_SubInfo(BasicSpeakerCombination.Subwoofer, subinfo);
                custInfo.Add(BasicProfile.Config1, info);

				// The detector gets the same info object stored in custInfo; refLevel must hold
				// Config1, or the indexer throws KeyNotFoundException.
				autoDetector.autoDetect(
					parent, 
					BasicProfile.Config1, 
					GetValidCrossoverRangeWoofer(),
					null,
					info,
					refLevel[BasicProfile.Config1]);
            }
            else
            {
                throw new ArgumentException("Must include all profiles when auto detecting");
            }
        }

        public override List<Processor> getFamily()
        {
            List<Processor> retVal = new List<Processor>();
            retVal.Add(usb_subs.persona_sub);
			retVal.Add(usb_subs.x850);
			retVal.Add(usb_subs.prestige_1000SW);
            retVal.Add(usb_subs.prestige_2000SW);
			retVal.Add(usb_subs.seismic_110);
			retVal.Add(usb_subs.milenia_sub);
            return retVal;
        }

        public override List<Command> getEraseARCCommands()
        {
            return null;
        }

        /// <summary>
        /// Writes the room EQ into the sub's flash through its bootloader: one block of biqCount
        /// biquads per profile, rate and speaker of the caps, at the model's room EQ segment,
        /// then restarts the application.
        /// </summary>
        public override List<Command> getUploadCommands(SystemEq eq, SpeakerConfiguration spkrConfig, MeasurementContext context)
        {
            // Sized for one block of biqCount biquads per profile, rate and speaker, here 10
            // biquads of usb_subs_biquad.ByteCount bytes each.
            EqCaps caps = getCaps();
            byte[] data = new byte[caps.profiles.Count * caps.sampleFs.Count * caps.speakers.Count * (int)caps.biqCount * usb_subs_biquad.ByteCount];
            // Each GetCoeffs call moves the offset on, so the blocks are written back to back in
            // loop order.
            uint offset = 0;
            foreach (Profile p in caps.profiles)
            {
                foreach (Frequency f in caps.sampleFs)
                {
                    foreach (Speaker s in caps.speakers)
                    {
                        ChanEq ceq = eq.TryGetChanEq(p, s, f);
                        usb_subs_chan_eq chan;
                        if (ceq != null)
                        {
                            // The level and room gain in dB become one linear gain.
                            double level = spkrConfig.level(p, s);
                            // Room gain is added in dB before the conversion; without
                            // customization, only the speaker level counts.
                            TargetCustomizationInfo tci = spkrConfig.GetCustInfo(p);
                            if (tci != null)
                            {
                                level += tci.RoomGain;
                            }
                            // For example, a level of -6 dB with 0 dB of room gain gives
                            // 10^(-6/20), about 0.501.
                            chan = new usb_subs_chan_eq(ceq, Math.Pow(10.0, level / 20.0));
                        }
                        else
                        {
                            // A channel with no EQ still gets a block, so the layout stays fixed.
                            chan = new usb_subs_chan_eq((int)caps.biqCount);
                        }
                        // Unused biquads stay pass-through so every block has the same size.
                        while (chan.biquads.Count < caps.biqCount)
                        {
                            chan.biquads.Add(new usb_subs_biquad());
                        }
                        foreach (usb_subs_biquad b in chan.biquads)
                        {
                            b.GetCoeffs(data, ref offset);
                        }
                    }
                }
            }

            List<Command> cmdList = new List<Command>();
            ProcessorHelpers.AddEnterProgrammingCommands(cmdList, bootloader_name);
            // The pointer is split into its upper 16 bits and its low 16-bit word, so 0xB580 is
            // sent as 0 and 0xB580.
            uint address = (uint)room_eq_segment;
            cmdList.Add(ProcessorHelpers.MakeHighAddressCommand(address >> 16));
            cmdList.Add(ProcessorHelpers.MakeWordAddressCommand(address & 0xFFFF));
            cmdList.Add(ProcessorHelpers.MakeSizeCommand((uint)data.Length));
            cmdList.Add(ProcessorHelpers.MakeUploadCommand((uint)data.Length));
            String hex = "";
            // Each byte becomes two uppercase hex digits, so the payload has twice data.Length
            // characters; a byte of 10 becomes "0A".
            foreach (byte b in data)
            {
                hex += b.ToString("X2");
            }
            cmdList.Add(new CommandHelper(hex, "<GET>", "Uploading the room EQ"));
            ProcessorHelpers.AddExitProgrammingCommands(cmdList, application_name, app_mode.DEFAULT);
            return cmdList;
        }

        /// <summary>
        /// Ignores measuring: in either case, the application is restarted in ARC_MODE through the
        /// exit-programming helper.
        /// </summary>
        public override List<Command> getArcModeEnterCommand([MarshalAs(UnmanagedType.U1)] bool measuring)
        {
            List<Command> cmdList = new List<Command>();

            ProcessorHelpers.AddExitProgrammingCommands(cmdList, application_name, app_mode.ARC_MODE);

            return cmdList;
        }

        /// <summary>
        /// Gets a list of commands that need to be sent to the processor
        /// when the ARC mode is exitted.
        /// </summary>
        public override List<Command> getArcModeExitCommand()
        {
            List<Command> cmdList = new List<Command>();

            ProcessorHelpers.AddExitProgrammingCommands(cmdList, application_name, app_mode.DEFAULT);
            return cmdList;
        }

        /// <summary>
        /// Stopping and starting a sweep are mode switches, to ARC_CHIRP_0 and to ARC_CHIRP_1.
        /// </summary>
        public override List<Command> getStopArcChirpCommand()
        {
            List<Command> cmdList = new List<Command>();

            ProcessorHelpers.AddModeCommands(cmdList, app_mode.ARC_CHIRP_0);
            return cmdList;
        }
        /// <summary>
        /// The speaker is ignored, since the caps list only the subwoofer.
        /// </summary>
        public override List<Command> getArcChirpCommand(Speaker s)
        {
            List<Command> cmdList = new List<Command>();
            ProcessorHelpers.AddModeCommands(cmdList, app_mode.ARC_CHIRP_1);
            return cmdList;
        }

        /// <summary>
        /// Returns every profile in the caps, here only Config1, whatever list is passed.
        /// </summary>
        public override List<Profile> getSimilarProfiles(List<Profile> p)
        {
            EqCaps caps = getCaps();
            return caps.profiles;
        }


        public override Profile getSimilarProfile(Profile p, MeasurementContext context)
        {
            return p;
        }

        public override string Name
        {
            get { return model; }
        }

        public override string Model
        {
            get { return model; }
        }

        /// <summary>
        /// Yields 120, 125 and so on up to 300 Hz inclusive, 37 values; the labels below are built
        /// from this virtual range.
        /// </summary>
        public virtual List<UInt32> GetValidCrossoverRangeWoofer()
        {
            List<UInt32> retVal = new List<UInt32>();
            for (Int32 freq = 120; freq <= 300; freq += 5)
            {
                retVal.Add((UInt32)freq);
            }
            return retVal;
        }

        /// <summary>
        /// Labels each value as, for example, "120 Hz"; the range must hold no duplicates, or Add
        /// throws.
        /// </summary>
        public virtual Dictionary<UInt32, String> get_crossover_strings_woofer()
        {
            Dictionary<UInt32, String> dict = new Dictionary<UInt32, String>();

            foreach (var freq in this.GetValidCrossoverRangeWoofer()) {
                String format = FormatHelper.Format("{0} Hz", freq);
                dict.Add(freq, format);
            }

            return dict;
        }

        /// <summary>
        /// Seventeen entries: FLAT, then orders 1 to 16, each with its display text.
        /// </summary>
        public virtual SerializableOrderedDictionary<SubInfo.ORDER, String> get_hp_order()
        {
            SerializableOrderedDictionary<SubInfo.ORDER, string> dict = new SerializableOrderedDictionary<SubInfo.ORDER, string>();
            dict.Add(SubInfo.ORDER.FLAT, "Flat");
            dict.Add(SubInfo.ORDER.O_1ST, "1st Order");
            dict.Add(SubInfo.ORDER.O_2ND, "2nd Order");
            dict.Add(SubInfo.ORDER.O_3RD, "3rd Order");
            dict.Add(SubInfo.ORDER.O_4TH, "4th Order");
            dict.Add(SubInfo.ORDER.O_5TH, "5th Order");
            dict.Add(SubInfo.ORDER.O_6TH, "6th Order");
            dict.Add(SubInfo.ORDER.O_7TH, "7th Order");
            dict.Add(SubInfo.ORDER.O_8TH, "8th Order");
            dict.Add(SubInfo.ORDER.O_9TH, "9th Order");
            dict.Add(SubInfo.ORDER.O_10TH, "10th Order");
            dict.Add(SubInfo.ORDER.O_11TH, "11th Order");
            dict.Add(SubInfo.ORDER.O_12TH, "12th Order");
            dict.Add(SubInfo.ORDER.O_13TH, "13th Order");
            dict.Add(SubInfo.ORDER.O_14TH, "14th Order");
            dict.Add(SubInfo.ORDER.O_15TH, "15th Order");
            dict.Add(SubInfo.ORDER.O_16TH, "16th Order");
            return dict;
        }

    }
}
