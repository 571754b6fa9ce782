using System;
using System.Collections.Generic;
using System.Security;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

namespace ProcessorLib
{
    /// <summary>
    /// Base for the stereo preamp and integrated amplifier models; each derived singleton supplies
    /// its name, model and firmware identity through the abstract members below.
    /// </summary>
    abstract class stereo_preamp_and_integrated_amp_base : MrxX20Base
    {       
        protected bool standaloneWoofer;
        protected bool stereo_amp_or_preamp;

        /// <summary>
        /// Override this to provide the firmware package name.
        /// </summary>
        public abstract string PackageName { get; }

        /// <summary>
        /// Override this to provide the firmware ProductCode
        /// </summary>
        public abstract UInt32 ProductCode { get; }

        /// <summary>
        /// Override this to provide the firmware version.
        /// </summary>
        public abstract UInt32 PackageVersion { get; }

        /// <summary>
        /// Both flags start false here; the derived constructors run after this one and may set
        /// stereo_amp_or_preamp to true.
        /// </summary>
        protected stereo_preamp_and_integrated_amp_base() : base(X20ModelType.STR)
        { 
            standaloneWoofer = false;
            stereo_amp_or_preamp = false;
        }

        public override EqCaps getCaps()
        {
            EqCaps caps = default(EqCaps);
            // filterBiquadCount takes 5 away from this for subwoofer speakers, so lowering it
            // below 5 would wrap the unsigned result.
            caps.biqCount = 15; //Max IIR count for one profile speaker combination for one channel
            caps.absMaxEqFreq = 20000;
            caps.absMinEqFreq = 20;
            caps.sampleFs = new List<Frequency>();
            caps.sampleFs.Add(BasicFrequency.Fs192000);
            caps.profiles = new List<Profile>();
            caps.profiles.Add(BasicProfile.Config1);
            caps.profiles.Add(BasicProfile.Config2);
            caps.profiles.Add(BasicProfile.Config3);
            caps.profiles.Add(BasicProfile.Config4);
            caps.speakers = new List<Speaker>();
            caps.speakers.Add(BasicSpeaker.FrontLeft);
            caps.speakers.Add(BasicSpeaker.FrontRight);
            caps.speakers.Add(BasicSpeaker.Subwoofer);
            caps.speakers.Add(BasicSpeaker.Subwoofer1);
            caps.speakers.Add(BasicSpeaker.Subwoofer2);
            caps.speakers.Add(BasicSpeaker.SubwooferL);
            caps.speakers.Add(BasicSpeaker.SubwooferR);
            caps.speakers.Add(BasicSpeaker.FrontLeftSub);
            caps.speakers.Add(BasicSpeaker.FrontLeftSub1);
            caps.speakers.Add(BasicSpeaker.FrontLeftSub2);
            caps.speakers.Add(BasicSpeaker.FrontRightSub);
            caps.speakers.Add(BasicSpeaker.FrontRightSub1);
            caps.speakers.Add(BasicSpeaker.FrontRightSub2);
            caps.combinations = new List<SpeakerCombination>();
            caps.combinations.Add(BasicSpeakerCombination.Subwoofer);
            caps.combinations.Add(BasicSpeakerCombination.Subwoofer1);
            caps.combinations.Add(BasicSpeakerCombination.Subwoofer2);
            caps.combinations.Add(BasicSpeakerCombination.Fronts);

            // The sweep runs over 65536 samples at 48 kHz, about 1.37 seconds.
            caps.chirpInfo.numberOfSamples = (UInt32)Math.Pow(2, 16); // 65536
            caps.chirpInfo.samplingFrequency = 48000;
            // With 65536 samples this gives f1 = 816000 / 65536, about 12.45 Hz.
            caps.chirpInfo.f1 = 816000.0 / caps.chirpInfo.numberOfSamples;
            // f2 = 48000 * 31569 / 65536, about 23122 Hz, which lies above the 20 kHz upper EQ
            // limit.
            caps.chirpInfo.f2 = caps.chirpInfo.samplingFrequency * 31569.0 / caps.chirpInfo.numberOfSamples;
            caps.allowDynamicHighpass = true;

            caps.canMeasureWithArcOn = true;
            caps.canMeasureWithBassManagementOn = true;
            caps.levelBalanceMode = LEVEL_MODES.FULL;
            
            return caps;
        }

		public override ProcessorFirmware GetFirmwareReprogrammer() {
			// The firmware reprogrammer is built from the virtual members, so each derived model
			// gets a reprogrammer with its own name, product code, version and package.
			return new stereo_preamp_and_integrated_amp_base_firmware(Name, ProductCode, PackageVersion, PackageName);
		}

        public override List<Processor> getFamily()
        {
            List<Processor> retVal = new List<Processor>();
            // Both singletons are listed in every family query, so the order here sets the order
            // callers see.
            retVal.Add(SA141117.singleton);
            retVal.Add(SP141117.singleton);
            return retVal;
        }
		
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getPreMeasCommands(
            ref List<Command> preSetupCommands,
            ref PreMeasurementInfo info)
        {
            // Returning false signals that no pre-measurement step is needed and leaves both ref
            // arguments untouched.
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getMeasurementInfoFromUser(
            IWin32Window parent,
            ref List<MeasurementInfo> measurementList,
            ref List<Command> setupCommands,
            ref MeasurementContext context,
            PreMeasurementInfo info)
        {
            measurementList = new List<MeasurementInfo>();
            // Five listener positions; each one adds eight entries (two speakers times four
            // configs), so 40 measurements in all.
            for (uint pos = 0; pos < 5; ++pos)
            {
                measurementList.Add(new base_measurement_info(this, BasicSpeaker.FrontLeft, BasicProfile.Config1, pos));
                measurementList.Add(new base_measurement_info(this, BasicSpeaker.FrontRight, BasicProfile.Config1, pos));
				// Config2 to Config4 are the BasicProfile ones that getCaps lists.
				Profile cfg2 = BasicProfile.Config2;
				measurementList.Add(new base_measurement_info(this, BasicSpeaker.FrontLeft, cfg2, pos));
				measurementList.Add(new base_measurement_info(this, BasicSpeaker.FrontRight, cfg2, pos));
				Profile cfg3 = BasicProfile.Config3;
				measurementList.Add(new base_measurement_info(this, BasicSpeaker.FrontLeft, cfg3, pos));
				measurementList.Add(new base_measurement_info(this, BasicSpeaker.FrontRight, cfg3, pos));
				Profile cfg4 = BasicProfile.Config4;
				measurementList.Add(new base_measurement_info(this, BasicSpeaker.FrontLeft, cfg4, pos));
				measurementList.Add(new base_measurement_info(this, BasicSpeaker.FrontRight, cfg4, pos));
		
            }
            
            setupCommands = new List<Command>();
            // The context and setup list are always replaced, so whatever the caller passed in is
            // discarded.
            // The family's context (no amp or height selections, each profile its own), which
            // the X20 XML, similar-profile and upload code read.
            MrxX20MeasurementContext strContext = new MrxX20MeasurementContext();
            strContext.BackAmpSelection = X20BackAmpSelection.NA;
            strContext.Height2AmpSelection = X20Height2AmpSelection.NA;
            strContext.Height1Selection = X20Height1Selection.NA;
            strContext.Height2Selection = X20Height2Selection.NA;
            foreach (Profile p in getCaps().profiles)
                strContext[p] = null;
            context = strContext;

            return true;
        }

        /// <summary>
        /// Gets a list of Commands that need to be sent to the processor to
        /// erase the ARC profile
        /// </summary>
        public override List<Command> getEraseARCCommands()
        {
            // Returns null instead of an empty list, so callers must handle null.
            return null;
        }

        /// <summary>
        /// Gets a list of commands that need to be sent to the processor
        /// when the ARC is entered.
        /// </summary>
        /// <param name="measuring">
        /// true - we are entering arc with the intent to immediately
        ///          measure.  This means that certain set commands should be sent
        ///          that we would not normally send when enterring ARC mode.
        /// false - we are simply entering ARC mode without the intent to
        ///           measure.  This means that we should not enter ARC mode
        ///           if the processor is already in it.  Also, we should not
        ///           delete any existing measurements because we have not
        ///           done a measurement.</param>
        public override List<Command> getArcModeEnterCommand(
            [MarshalAs(UnmanagedType.U1)] bool measuring)
        {
            List<Command> cmdList = new List<Command>();

            // ArcEn is always sent first; the extra commands only follow it when a measurement is
            // about to start.
            cmdList.Add(StaticHelper_STR_PREAMP.ArcEn); 
            if (measuring)
            {
				cmdList.Add(StaticHelper_STR_PREAMP.PwrOn);
				// Both derived models set the flag to true, so they take the two-command path; the
				// single _pw command is used only by a model that leaves the flag false.
				if(!stereo_amp_or_preamp)
					cmdList.Add(StaticHelper_STR_PREAMP.ArcProcessingDis_pw);
				else
				{
					cmdList.Add(StaticHelper_STR_PREAMP.ArcProcessingDis_1);
	                cmdList.Add(StaticHelper_STR_PREAMP.ArcProcessingDis_2);
				}
            }
            return cmdList;
        }

        /// <summary>
        /// Gets a list of commands that need to be sent to the processor
        /// when the ARC mode is exitted.
        /// </summary>
        public override List<Command> getArcModeExitCommand()
        {
            List<Command> cmdList = new List<Command>();

            cmdList.Add(StaticHelper_STR_PREAMP.ArcDis);
            return cmdList;
        }

        /// <summary>
        /// Gets a list of commands that need to be sent to the processor
        /// when the ARC is entering frequency response measurement mode.
        /// </summary>
        /// <param name="arcOn">
        /// true - the non-calibrated response is measured.
        /// false - the calibrated response is measured.
        /// </param>
        /// <param name="processingOn">
        /// true - the output compensation is used.
        /// false - the output coompensation is not used.
        /// </param>
        /// <param name="p">
        /// If processingOn is true, then the profile to use
        /// for the output compensation.  If null, then use
        /// all profiles.  If processingOn is false, this
        /// parameter is ignored.
        /// </param>
        /// <returns></returns>
        public override List<Command> getArcChirpModeCommand([MarshalAs(UnmanagedType.U1)] bool arcOn,
                                                             [MarshalAs(UnmanagedType.U1)] bool processingOn,
                                                             Profile p)
        {
            List<Command> cmdList = new List<Command>();

            if (arcOn)
            {
                // The first command picks the calibrated or non-calibrated path and the second
                // picks output compensation; both are always sent, in this order.
                cmdList.Add(StaticHelper_STR_PREAMP.ArcProcessingEn_1);
            }
            else
            {
                cmdList.Add(StaticHelper_STR_PREAMP.ArcProcessingDis_1);
            }

            if (processingOn)
            {
                if (p != null)
                {
                    // The processor counts profiles from 1, so the index is shifted up by one.
                    cmdList.Add(new CommandHelper(FormatHelper.Format("ARCPRC{0}", (Int32)(ProcessorHelpers.ToIndex(p) + 1)), "ARCPRC?", FormatHelper.Format("Enabling processing from {0}...", p.Name)));
                }
                else
                {
                    cmdList.Add(StaticHelper_STR_PREAMP.ArcProcessingEn_2);
                }
            }
            else
            {
                cmdList.Add(StaticHelper_STR_PREAMP.ArcProcessingDis_2);
            }
            return cmdList;
        }

        public override List<Command> getStopArcChirpCommand()
        {
            List<Command> cmdList = new List<Command>();

            // All-zero speaker mask stops the sweep.
            cmdList.Add(new CommandHelper("ARCCRP0000", "ARCCRP?", "Stopping the ARC sweep"));
            return cmdList;
        }
        public override List<Command> getArcChirpCommand(Speaker s)
        {
            BasicSpeaker bs = s as BasicSpeaker;
            if (bs != null)
            {
                List<Command> cmdList = new List<Command>();

                // The four hex digits are read here as a bit mask: 1 is left, 2 is right, 4 is sub
                // 1 and 8 is sub 2. Combined speakers are ORed together, for example FrontLeftSub1
                // = 1|4 = 0x5 and Subwoofer = 4|8 = 0xC.
                if (bs == BasicSpeaker.FrontLeft)
                {
                    cmdList.Add(new CommandHelper("ARCCRP0001", "ARCCRP?", FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", bs.Name)));
                }
                else if (bs == BasicSpeaker.FrontRight)
                {
                    cmdList.Add(new CommandHelper("ARCCRP0002", "ARCCRP?", FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", bs.Name)));
                }
                else if (bs == BasicSpeaker.Subwoofer1 || bs == BasicSpeaker.SubwooferL)
                {
					cmdList.Add(new CommandHelper("ARCCRP0004", "ARCCRP?", FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", bs.Name)));
                }
                else if (bs == BasicSpeaker.Subwoofer2 || bs == BasicSpeaker.SubwooferR)
                {
                    cmdList.Add(new CommandHelper("ARCCRP0008", "ARCCRP?", FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", bs.Name)));
                }
                else if (bs == BasicSpeaker.Subwoofer)
                {
                    cmdList.Add(new CommandHelper("ARCCRP000C", "ARCCRP?", FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", bs.Name)));
                }
                else if (bs == BasicSpeaker.FrontLeftSub)
                {
                    cmdList.Add(new CommandHelper("ARCCRP000D", "ARCCRP?", FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", bs.Name)));
                }
                else if (bs == BasicSpeaker.FrontLeftSub1)
                {
                    cmdList.Add(new CommandHelper("ARCCRP0005", "ARCCRP?", FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", bs.Name)));
                }
                else if (bs == BasicSpeaker.FrontLeftSub2)
                {
                    cmdList.Add(new CommandHelper("ARCCRP0009", "ARCCRP?", FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", bs.Name)));
                }
                else if (bs == BasicSpeaker.FrontRightSub)
                {
                    cmdList.Add(new CommandHelper("ARCCRP000E", "ARCCRP?", FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", bs.Name)));
                }
                else if (bs == BasicSpeaker.FrontRightSub1)
                {
                    cmdList.Add(new CommandHelper("ARCCRP0006", "ARCCRP?", FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", bs.Name)));
                }
                else if (bs == BasicSpeaker.FrontRightSub2)
                {
                    cmdList.Add(new CommandHelper("ARCCRP000A", "ARCCRP?", FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", bs.Name)));
                }
                // A BasicSpeaker not matched above gives an empty list, not null.
                return cmdList;
            }
            // Null is returned only when s is not a BasicSpeaker, and this includes a null s.
            return null; // failure
        }

        public override uint filterBiquadCount(Profile p, Speaker s, MeasurementContext context)
        {
            uint bqsUsed;
            EqCaps caps = getCaps();
            bqsUsed = caps.biqCount;

            if (s.IsSub)
            {
                // Subs get 15 - 5 = 10 biquads; other speakers get all 15.
                bqsUsed -= 5;
            }
            return bqsUsed;
        }

        /// <summary>
        /// The coefficient image, as add_eq_helper lays it out: every profile, rate and speaker of
        /// the caps in that order, each with its filterBiquadCount biquads, sent as the stereo
        /// UniFi image; then each profile's name and the ARC name, in the STR's own numbering.
        /// </summary>
        public override List<Command> getUploadCommands(SystemEq eq, SpeakerConfiguration spkrConfig, MeasurementContext context)
        {
            EqCaps caps = getCaps();
            uint words = 0;
            foreach (Profile p in caps.profiles)
                foreach (Frequency f in caps.sampleFs)
                    foreach (Speaker s in caps.speakers)
                        words += filterBiquadCount(p, s, null) * 6;
            byte[] data = new byte[words << 2];
            add_eq_helper helper = new add_eq_helper(this, eq, data);
            foreach (Profile p in caps.profiles)
                foreach (Frequency f in caps.sampleFs)
                    foreach (Speaker s in caps.speakers)
                        helper.add_eq(p, s, f);
            List<Command> uploadCmds = new List<Command>();
            uploadCmds.Add(new CommandHelper("PRGS11", "PRGS1?", "Erasing old coefficients..."));
            UniFiBase.AddImageCommands(uploadCmds, uploadCmds.Count, data, 2, StaticHelper.CalculateCrc32());
            foreach (Profile p in caps.profiles)
            {
                TargetCustomizationInfo custInfo = spkrConfig.GetCustInfo(p);
                uploadCmds.Add(ProcessorHelpers.MakeProfileNameCommand(p, custInfo != null ? custInfo.Name : p.Name));
            }
            uploadCmds.Add(ProcessorHelpers.MakeArcNameCommand(spkrConfig.ArcName));
            return uploadCmds;
        }


        public override CommandWithResult getRefLevelQuery()
        {
            return new GetRefLevelCommand();
        }

        public override MeasurementInfo ReadXmlMeasurementInfo(XmlReader reader)
        {
            return base_profile.ReadXmlMeasurementInfo(this, reader);
        }

        public override void WriteXmlMeasurementInfo(XmlWriter writer, MeasurementInfo p)
        {
            base_profile.WriteXmlMeasurementInfo(this, writer, p);
        }
    }
}
