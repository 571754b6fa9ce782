/*
 * Describes a family of subwoofer processor models and turns room-correction data into device
 * command lists for them. Each shared static instance differs only by its name and product code.
 * Every step rebuilds the same fixed capabilities from getCaps: one sample rate, one profile, one
 * subwoofer speaker and ten biquads. Those capabilities drive the five-point measurement plan, the
 * target customization (chosen in a dialog or auto-detected) and the upload. The upload packs all
 * biquad coefficients into one byte buffer and splits it into checksummed hex blocks. It then
 * inserts a 12-byte startup header block, whose checksum can only be computed after the data
 * blocks.
 */
using System;
using System.Collections.Generic;





using System.Windows.Forms;

using System.Diagnostics;

using System.Runtime.InteropServices;
using ProcessorLib;

namespace ProcessorLib
{
/// <summary>
/// One instance stands for one device model; the name, model and product code are set once in the
/// constructor and never changed afterwards.
/// </summary>
internal class pml_subs:base_profile    {
        /// <summary>
        /// These instances are created in the static constructor, and getFamily returns them in the
        /// same order they are declared here.
        /// </summary>
        public static pml_subs SW108      ;
        public static pml_subs SW110      ;
        public static pml_subs SW112      ;
        public static pml_subs SW110X     ;
        public static pml_subs SW112X     ;
        public static pml_subs SW115X     ;
        public static pml_subs DSW226     ;
        public static pml_subs DSW227     ;
        public static pml_subs DSW252     ;
        public static pml_subs DSW228     ;
        public static pml_subs DSW229     ;
        public static pml_subs DSW251     ;
        private string friendly_name    ;
        private string model_name       ;
        /// <summary>
        /// Passed with package_version to the firmware reprogrammer built in
        /// GetFirmwareReprogrammer.
        /// </summary>
        private uint product_code     ;
        /// <summary>
        /// Fixed at 2 by the constructor for every model.
        /// </summary>
        private uint package_version  ;
        //--------------------------------------------------------
        static pml_subs() {
                // Each model uses the same string as both friendly name and model name, so Name
                // and Model return equal values.
                SW108       = new pml_subs ("SW108", "SW108", 0x1B313113);
                SW110       = new pml_subs ("SW110", "SW110", 0x1B313114);
                SW112       = new pml_subs ("SW112", "SW112", 0x1B313115);
                SW110X      = new pml_subs ("SW110X", "SW110X", 0x1B313116);
                SW112X      = new pml_subs ("SW112X", "SW112X", 0x1B313117);
                SW115X      = new pml_subs ("SW115X", "SW115X", 0x1B313118);
                DSW226      = new pml_subs ("DSW226", "DSW226", 0x24ADEA00);
                DSW227      = new pml_subs ("DSW227", "DSW227", 0x24ADEA01);
                DSW252      = new pml_subs ("DSW252", "DSW252", 0x24ADEA02);
                DSW228      = new pml_subs ("DSW228", "DSW228", 0x24ADEA03);
                DSW229      = new pml_subs ("DSW229", "DSW229", 0x24ADEA04);
                DSW251      = new pml_subs ("DSW251", "DSW251", 0x24ADEA05);
                
                }
        
        
        public pml_subs(string friendly_name, string model_name, uint product_code)
        {
            this.friendly_name = friendly_name;
            this.model_name = model_name;
            this.product_code = product_code;
            package_version = 2;
        }

        /// <summary>
        /// Builds a new capabilities object on every call instead of caching one. Its single sample
        /// rate, profile, speaker and combination make the nested loops in getUploadCommands run
        /// exactly once, filling 10 biquads.
        /// </summary>
        public override EqCaps getCaps()
        {
            EqCaps c = new EqCaps();
            c.biqCount = 10;
            c.absMaxEqFreq = 400;
            c.absMinEqFreq = 20;
            List<Frequency> sampleFs = new List<Frequency>();
            c.sampleFs = sampleFs;
            sampleFs.Add(BasicFrequency.Fs46875);
            List<Profile> profiles = new List<Profile>();
            c.profiles = profiles;
            profiles.Add(BasicProfile.Config1);
            List<Speaker> speakers = new List<Speaker>();
            c.speakers = speakers;
            speakers.Add(BasicSpeaker.Subwoofer);
            List<SpeakerCombination> spkrCom = new List<SpeakerCombination>();
            c.combinations = spkrCom;
            spkrCom.Add(BasicSpeakerCombination.Subwoofer);

            // The chirp length is 2^16 = 65536 samples at 48000 Hz.
            c.chirpInfo.numberOfSamples = (uint)Math.Pow(2, 16);
            c.chirpInfo.samplingFrequency = 48000;
            // The cast to double keeps the fraction: 17 * 48000 / 65536 is about 12.45 Hz.
            c.chirpInfo.f1 = 17 * c.chirpInfo.samplingFrequency / (double)c.chirpInfo.numberOfSamples;
            // This expression has no double cast. It gives 48000 * 680 / 65536 = 498.05 Hz, or 498
            // if both fields are integer types and the division truncates.
            c.chirpInfo.f2 = c.chirpInfo.samplingFrequency * 680 / c.chirpInfo.numberOfSamples;




            c.allowDynamicHighpass = false;
            c.canMeasureWithArcOn = false;
            c.canMeasureWithBassManagementOn = false;
            c.levelBalanceMode = LEVEL_MODES.PARTIAL;
            return c;
        }
        /// <summary>
        /// Returns false and leaves both ref arguments as they were, so no pre-measurement commands
        /// are produced.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getPreMeasCommands
            (ref List<Command> preSetupCommands,
             ref PreMeasurementInfo info)
        {
            
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getMeasurementInfoFromUser
            (IWin32Window parent, ref List<MeasurementInfo> measurementList,
             ref List<Command> setupCommands,
             ref MeasurementContext context, PreMeasurementInfo info)
        {
            // Replaces any list passed in with five entries numbered 0 to 4, all for the subwoofer
            // in Config1. The setup commands list is empty and the context is new.
            measurementList = new List<MeasurementInfo>();
            for (uint i = 0; i < 5; i++)
            {
                measurementList.Add(new base_measurement_info(this, BasicSpeaker.Subwoofer,
                           BasicProfile.Config1, i));
            }

            setupCommands = new List<Command>();

            context = new base_measurement_context();
            return true;
        }
        
        
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getTargetCustomizationInfoFromUser
            (IWin32Window parent, 
            Dictionary<Profile, List<SpeakerCombination>> spkrList, 
            AutoDetector autoDetector,
             ref Dictionary<Profile,TargetCustomizationInfo> custInfo,
             Dictionary<Profile, double> refLevel,
             Dictionary<Profile, double> refLevelOffset,
             Dictionary<Profile, Dictionary<Speaker, double>> spkrLevels)
        {
            // spkrList must hold exactly one key, Config1; any other shape throws
            // ArgumentException instead of opening the dialog.
            if (spkrList.ContainsKey(BasicProfile.Config1) && spkrList.Count == 1)
            {
                // A custInfo passed in is kept as it is and handed to the dialog. Only a null one
                // is replaced by a default target with zero room gain, MaxEqFs of 400 and an empty
                // SubInfo for the subwoofer.
                if (custInfo == null)
                {
                    custInfo = new Dictionary<Profile, TargetCustomizationInfo>();
                    TargetCustomizationInfo tgt = new TargetCustomizationInfo();
                    tgt.RoomGain = 0;
                    EqCaps c = getCaps();
                    tgt.MaxEqFs = c.absMaxEqFreq;
                    tgt.Name = Name;
                    tgt.set_SubInfo(BasicSpeakerCombination.Subwoofer,new SubInfo());
                    custInfo.Add(BasicProfile.Config1, tgt);
                }
                // The dialog is given the capabilities, the woofer crossover choices (120 to 300
                // Hz), their text labels and the high-pass order names. These come from the three
                // virtual helpers at the end of the class, so a subclass overriding them changes
                // what the dialog offers.
                EvsaVioTargetCustomization tar = new EvsaVioTargetCustomization(new EvsaVioTargetCustomization.
                    Info(
                        getCaps(), BasicProfile.Config1, BasicSpeaker.Subwoofer, null,
                    GetValidCrossoverRangeWoofer(), get_crossover_strings_woofer(),
                    get_hp_order()
                        ,
			true
                    ),autoDetector,
                custInfo, refLevel,refLevelOffset,spkrLevels);
                // The using block disposes the dialog once ShowDialog returns; the method returns
                // true only when the user closed it with OK.
                using (tar)
                {
                    return DialogResult.OK == tar.ShowDialog(parent);
                }
            }
            else
            {
                throw new ArgumentException("Must include all profiles in the customization window");
            }

        }
        /// <summary>
        /// Uses the same single-profile check as the dialog path, but always builds a fresh default
        /// target and adds it under Config1. A custInfo that already holds Config1 makes
        /// Dictionary.Add throw ArgumentException. A refLevel without Config1 throws
        /// KeyNotFoundException.
        /// </summary>
        public override void getAutoTargetCustomizationInfo(IWin32Window parent, Dictionary<Profile, List<SpeakerCombination>> spkrList, AutoDetector autoDetector, ref Dictionary<Profile, TargetCustomizationInfo> custInfo,Dictionary<Profile, double> refLevel)
        {
            if (spkrList.ContainsKey(BasicProfile.Config1) && spkrList.Count == 1)
            {
                if (custInfo == null)
                {
                    custInfo = new Dictionary<Profile, TargetCustomizationInfo>();
                }
                TargetCustomizationInfo tgt = new TargetCustomizationInfo();
                tgt.RoomGain = 0;
                EqCaps c = getCaps();
                tgt.MaxEqFs = c.absMaxEqFreq;
                tgt.Name = Name;
                tgt.set_SubInfo(BasicSpeakerCombination.Subwoofer, new SubInfo());
                custInfo.Add(BasicProfile.Config1, tgt);
                // The detector receives the same target object that was just stored in custInfo,
                // so whatever it sets on tgt is visible to the caller through custInfo.
                autoDetector.autoDetect(parent, BasicProfile.Config1, GetValidCrossoverRangeWoofer(),null,tgt, refLevel[BasicProfile.Config1]);
            }
            else
            {
                throw new ArgumentException("Must include all profiles when auto detecting");
            }
        }

        /// <summary>
        /// Builds a new list on each call containing all twelve shared instances.
        /// </summary>
        public override List<Processor> getFamily()
        {
            List<Processor> l = new List<Processor>();
            l.Add(SW108);
            l.Add(SW110);
            l.Add(SW112);
            l.Add(SW110X);
            l.Add(SW112X);
            l.Add(SW115X);
            l.Add(DSW226);
            l.Add(DSW227);
            l.Add(DSW252);
            l.Add(DSW228);
            l.Add(DSW229);
            l.Add(DSW251);
            return l;
        }
        public override List<Command> getUploadCommands
            (SystemEq eq, SpeakerConfiguration spkrConfig,
             MeasurementContext context){
			// Called before any checksum is started, so it must stay ahead of the first StartChecksum.
			Module1.InitChecksum();
            List<Command> cmds = new List<Command>();

            //setup start up first
            uint crc = Module1.StartChecksum();
            // Filled only after all data blocks, because its first four bytes are the finished
            // data checksum.
            byte [] startupWords;
            //pre commands
            cmds.Add(new CommandHelper("PRGS11", "PRGS1?", "Erasing old coefficients..."));
            // Index 1, right after the erase command. The header block is inserted here at the
            // end, so the final order is erase, header, data blocks, then PRGF11.
            int erasePos = cmds.Count;


            
            EqCaps c = getCaps();
            List<Frequency> sampleRates = c.sampleFs;
            List<Speaker> sprs = c.speakers;
            uint biqCount = c.biqCount;
            // Four bytes per coefficient and 20 bytes per biquad; with the current capabilities
            // this is 1 * 1 * 10 * 20 = 200 bytes.
            byte[] allSubs = new byte[sprs.Count *
                sampleRates.Count *
                biqCount *
                20];


            uint offset = 0;
            foreach (Profile p in c.profiles) {
                foreach (Frequency sampleF in sampleRates) {
                    foreach (Speaker spkr in sprs) {

                        // A missing channel EQ (a disabled sub) becomes biqCount zero biquads, so
                        // the buffer is still filled to its full size.
                        ChanEq ceq = eq.TryGetChanEq(p, spkr, sampleF);
                        PriveRelChanEq meq;
                        if (ceq != null) {
                            meq = new PriveRelChanEq(ceq);
                        }
                        else { //else sub is disabled calc zero coeffs
                            meq = new PriveRelChanEq(
                                (int)biqCount);
                        }
                        foreach (PriveRelBiquad b
                            in meq.biquads) {
                            uint[] bf = b.GetCoeffs();
                            foreach (uint coeff in bf) {
                                // FillBytesLE returns the next write position, so offset
                                // advances by four per coefficient.
                                offset = FormatHelper.FillBytesLE
                                    (allSubs, offset, coeff);
                                
                                
                            }
                        }
                    }
                }
            }
            // Total file length counts the 12-byte header before the data: 200 + 12 = 212.
            int fileUploadLength = allSubs.Length + 12;

            int block_upload_row = 128;
            
            const int header = 12;
            // Block count rounds up: 200 bytes give (200 + 127) / 128 = 2 blocks, one of 128
            // bytes and a last one of 72 bytes.
            for (int i = 0; i < (allSubs.Length + (block_upload_row - 1))
                / block_upload_row; i++)
            {
                uint runningBlockCrc = Module1.StartChecksum();
                int blockLength = 0;

                // Subtracting the header leaves the data bytes not yet sent. With 200 data bytes,
                // i = 0 gives 200, so a full 128-byte block. i = 1 gives 72, the last block.
                int amountLeft = fileUploadLength - header - i * block_upload_row;

                if (amountLeft >= block_upload_row)
                {
                    blockLength = block_upload_row;
                }
                else
                {
                    // Only reached when fewer than a full row remain, so the modulo leaves the
                    // value unchanged: what remains is the length of this block.
                    blockLength = amountLeft % block_upload_row;

                }
                // The rounded-up block count is what keeps this from failing: every loop pass
                // still has at least one data byte left.
                Debug.Assert(blockLength != 0, "bytes on this line must not be 0");

                string toSend = "";
                for (int j = 0; j < blockLength; j++)
                {
                    // Reads block i from its start at i * 128 in the data buffer; the header bytes
                    // are not in allSubs.
                    byte b = allSubs[j + i * block_upload_row];
                    // The file checksum runs on over every data byte of every block in order,
                    // while the block checksum restarts for each block.
                    crc = Module1.UpdateChecksum(b, crc);
                    runningBlockCrc = Module1.UpdateChecksum(b, runningBlockCrc);
                    // Two uppercase hex digits per byte, so a full block carries 256 characters.
                    toSend += b.ToString("X2");
                }
                // Each block's checksum covers only that block's bytes, finished with FinishChecksum
                // before being appended to the command.
                runningBlockCrc = Module1.FinishChecksum(runningBlockCrc);
                // The address is header + i * 128, so the data sits after the 12 header bytes:
                // block 1 at 0000000C and block 2 at 0000008C. The length goes out as four hex
                // digits, for example 0080 or 0048.
                cmds.Add(new CommandHelper(FormatHelper.Format("PRGB1{0:X8}{1:X4}{2}{3:X8}",
                    (uint)header + i*block_upload_row, blockLength, toSend, runningBlockCrc),
                                   null, 
                                    FormatHelper.Format
                                        ("Programming block {0}",
                                            i + 1)));

            }
            // Finished only after the last data block, so it covers all 200 data bytes but none of
            // the header.
            crc = Module1.FinishChecksum(crc);
            // Sends the total length including the header (212 becomes 000000D4) and the data
            // checksum.
            cmds.Add(new CommandHelper(FormatHelper.Format("PRGF11{0:X8}{1:X8}",
                fileUploadLength, crc),
                                   null,
                                    "Setting startup information..."));
            //append the commmand to the uploads
            uint headerCrc = Module1.StartChecksum(); 

            string headerHex = "";
            // Twelve bytes, matching the header constant: the data checksum and the file length,
            // each little-endian, then 0x02 and three zero bytes.
            startupWords = new byte[]{(byte)crc, 
                (byte)(crc >> 8),
                (byte)(crc >> 16),
                (byte)(crc >> 24),
                (byte)( fileUploadLength ),
                (byte)( fileUploadLength >> 8),
                (byte)( fileUploadLength >> 16),
                (byte)( fileUploadLength >> 24),
                (byte)0x02, 0,0,0};
            // The header gets its own checksum over these 12 bytes, the same way each data block
            // gets one.
            for (int i = 0; i < startupWords.Length; i++) {
                headerCrc = Module1.UpdateChecksum(startupWords[i], headerCrc);
                headerHex += startupWords[i].ToString("X2");
            }
            headerCrc = Module1.FinishChecksum(headerCrc);
            // Inserted after the erase command at address 0 with length 000C, so the device
            // receives the header before the data blocks.
            cmds.Insert
                (erasePos,
                new CommandHelper(FormatHelper.Format
                        ("PRGB1{0:X8}{1:X4}{2}{3:X8}",
                            0,header,headerHex,headerCrc),null ,null));
            return cmds;
        }
        

        /// <summary>
        /// Returns null rather than an empty list.
        /// </summary>
        public override List<Command> getEraseARCCommands()
        {
            return null;
        }
        public override ProcessorFirmware GetFirmwareReprogrammer()
        {
            // The model name serves both as the reprogrammer name and as the package name.
            return new pml_subs_processor_firmware(Model, 
                                                   product_code, package_version,
                                Model);
        }
        /// <summary>
        /// Taking exclusive control always comes first. Only when measuring does the list add
        /// power-on and then the two commands that switch off ARC processing, in that order.
        /// </summary>
        public override List<Command> getArcModeEnterCommand(
            [MarshalAs(UnmanagedType.U1)] 
            bool measuring) {
            List<Command> cmds = new List<Command>();
            cmds.Add(StaticHelper_pml_subs_v1.ArcEn);
            if (measuring)
            {
                cmds.Add(StaticHelper_pml_subs_v1.PwrOn);
                cmds.Add(StaticHelper_pml_subs_v1.ArcProcessingDis_1);
                cmds.Add(StaticHelper_pml_subs_v1.ArcProcessingDis_2);
            }
            return cmds;
        }

        /// <summary>
        /// Releases exclusive control, the counterpart of ArcEn in the enter sequence.
        /// </summary>
        public override List<Command> getArcModeExitCommand() {
            List<Command> cmds = new List<Command>();
            cmds.Add(StaticHelper_pml_subs_v1.ArcDis);
            return cmds;
        }
        /// <summary>
        /// Sets the sweep flag to 0 and uses the same query command as the start command.
        /// </summary>
        public override List<Command> getStopArcChirpCommand() {
            List<Command> cmds = new List<Command>();
            cmds.Add(new CommandHelper("ARCCRP0",
                                       "ARCCRP?", "Stopping the ARC sweep"));
            return cmds;
        }
        /// <summary>
        /// Every call returns the same start command whatever speaker is passed.
        /// </summary>
        public override List<Command> getArcChirpCommand(Speaker s) {
            List<Command> cmds = new List<Command>();
            cmds.Add(new CommandHelper("ARCCRP1",
                                       "ARCCRP?", "Starting the ARC sweep"));
            return cmds;
        }
        /// <summary>
        /// Returns the profile list from a new capabilities object, which holds only Config1,
        /// whatever list is passed in.
        /// </summary>
        public override List<Profile> getSimilarProfiles(List<Profile> p)
        {
            EqCaps c = getCaps();
            return c.profiles;
        }


        /// <summary>
        /// There is only one profile, so the given profile is returned as is, whatever the context.
        /// </summary>
        public override Profile getSimilarProfile(Profile p, MeasurementContext context) {
            return p;
        }
        public override string Name {
            get { return friendly_name; }
        }
        public override string Model
        {
            get { return model_name; }
        }

        /// <summary>
        /// 120 to 300 in steps of 5, both ends included: 37 values.
        /// </summary>
        public virtual List<uint> GetValidCrossoverRangeWoofer() {
            List<uint> l = new List<uint>();
            for (int i = 120; i <= 300; i += 5) {
                l.Add((uint)i);
            }
            return l;
        }
        /// <summary>
        /// Keys come from GetValidCrossoverRangeWoofer, so an override of that range changes the
        /// labels too; 120 becomes "120 Hz".
        /// </summary>
        public virtual Dictionary<uint, string> get_crossover_strings_woofer() {
            Dictionary<uint, string> c = new Dictionary<uint, string>();
            foreach (uint cf in GetValidCrossoverRangeWoofer()) {
                string s = FormatHelper.Format("{0} Hz", cf);
                c.Add(cf, s);
                
            }
            return c;
        }
        /// <summary>
        /// 17 entries: flat plus first to sixteenth order, each mapped to its display text.
        /// </summary>
        public virtual Dictionary<SubInfo.ORDER, string> get_hp_order() {
            Dictionary<SubInfo.ORDER, string> hpr = new Dictionary<SubInfo.ORDER, string>();
            hpr.Add(SubInfo.ORDER.FLAT, "Flat");
            hpr.Add(SubInfo.ORDER.O_1ST, "1st Order");
            hpr.Add(SubInfo.ORDER.O_2ND, "2nd Order");
            hpr.Add(SubInfo.ORDER.O_3RD, "3rd Order");
            hpr.Add(SubInfo.ORDER.O_4TH, "4th Order");
            hpr.Add(SubInfo.ORDER.O_5TH, "5th Order");
            hpr.Add(SubInfo.ORDER.O_6TH, "6th Order");
            hpr.Add(SubInfo.ORDER.O_7TH, "7th Order");
            hpr.Add(SubInfo.ORDER.O_8TH, "8th Order");
            hpr.Add(SubInfo.ORDER.O_9TH, "9th Order");
            hpr.Add(SubInfo.ORDER.O_10TH, "10th Order");
            hpr.Add(SubInfo.ORDER.O_11TH, "11th Order");
            hpr.Add(SubInfo.ORDER.O_12TH, "12th Order");
            hpr.Add(SubInfo.ORDER.O_13TH, "13th Order");
            hpr.Add(SubInfo.ORDER.O_14TH, "14th Order");
            hpr.Add(SubInfo.ORDER.O_15TH, "15th Order");
            hpr.Add(SubInfo.ORDER.O_16TH, "16th Order");
            return hpr;

        }
    }
}

/// <summary>
/// These commands are static and shared by every model. PwrOn and PwrOff are also passed to the
/// firmware reprogrammer's base constructor.
/// </summary>
internal class StaticHelper_pml_subs_v1
        {
            public static CommandHelper ArcDis =
                   new CommandHelper("CTRL0", "CTRL?", "Releasing exclusive control...");
            public static CommandHelper ArcEn =
                   new CommandHelper("CTRL1", "CTRL?", "Acquiring exclusive control...",1000);
            public static Command ArcProcessingDis_1 =
                   new CommandHelper("ARCMEN0", "ARCMEN?", "Preparing for measurement...");
            public static Command ArcProcessingDis_2 =
                   new CommandHelper("ARCPRC0", "ARCPRC?", "Preparing for measurement...");
            /// <summary>
            /// A repeated command, unlike the plain CommandHelper entries above.
            /// </summary>
            public static CommandHelper PwrOn =
                   new RepeatedCommandHelper("Z1POW1", "Z1POW?", "Powering on...",500);
            public static CommandHelper PwrOff =
                   new RepeatedCommandHelper("Z1POW0", "Z1POW?", "Powering off...", 500);
        }


internal partial class pml_subs_processor_firmware : BaseProcessorFirmware
    {
        /// <summary>
        /// Adds nothing of its own at construction; it passes the shared power-on and power-off
        /// commands to the base class.
        /// </summary>
        public pml_subs_processor_firmware(string name, uint prodCode, uint packageVer, string packageName)
            : base(name, prodCode, packageVer, packageName, StaticHelper_pml_subs_v1.PwrOn, StaticHelper_pml_subs_v1.PwrOff)
        {
        }
        public override List<Command> getSerializationQueries
            (Dictionary<string, string> @params) {
            List<Command> cmds = new List<Command>();
            // A single query command: "IDN" is sent and its answer is handled by
            // DictUpdaterCommand with the supplied params dictionary under the "SN" key.
            cmds.Add(new DictUpdaterCommand(@params, "SN", "IDN", "get Serial Number"));
            return cmds;
        }    
    }
