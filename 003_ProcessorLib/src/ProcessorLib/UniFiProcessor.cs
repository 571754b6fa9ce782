/*
 * Implements a family of audio processors for a room-correction tool. An abstract base reports EQ
 * capabilities, builds pre-measurement and measurement setup, and shows or auto-fills target
 * customization. It also turns a computed system EQ into a firmware upload sequence and serializes
 * profiles, speakers and measurement info to XML under short attribute names. getUploadCommands
 * packs biquad coefficients, then crossover filters, into one little-endian byte image, and
 * AddImageCommands splits that image into CRC-checked blocks with a header placed right after the
 * erase command. The sealed subclasses are singletons that mostly differ in names and product
 * codes; UH4f sets the two base flags to take the single-woofer path through capabilities,
 * crossover ranges, family, channel count and upload layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using CProcessorLib;
using System.Xml;
using System.Runtime.InteropServices;
using CGraph;
using UniFiBasePrivate;

namespace ProcessorLib
{
    /// <summary>
    /// Shared behaviour for every model here; subclasses supply identity through Name, Model,
    /// PackageName, ProductCode and PackageVersion, and may switch behaviour by setting the two
    /// protected flags in their own constructors.
    /// </summary>
    internal abstract class UniFiBase : Processor
    {
        /// <summary>
        /// Passed to the firmware reprogrammer and checked in getArcModeEnterCommand before adding
        /// the power-on command.
        /// </summary>
        protected bool enableSystemPowerCommands;
        /// <summary>
        /// Selects the woofer path: 200 Hz EQ ceiling, UltraHybrid as bass speaker, woofer
        /// crossover range and labels, UH4f-only family, one channel in the image header and no
        /// crossover section in the upload.
        /// </summary>
        protected bool standaloneWoofer;

        // constructor
        protected UniFiBase(): base()
        {
            // Defaults for all models; a subclass constructor runs after this one and can
            // overwrite them, as UH4f does.
            enableSystemPowerCommands = true;
            standaloneWoofer = false;
        }

        // overrides
        public override EqCaps getCaps()
        {
            // A new EqCaps is built on every call, so the UH4f override can replace its lists
            // without touching any other result.
            EqCaps caps = new EqCaps();

            // Ten biquads per channel; this count also sizes the upload buffer and the placeholder
            // EQ for channels that have none.
            caps.biqCount = 10;

            // The flag is read here from the base method, so UH4f's override still inherits the
            // 200 Hz ceiling.
            if (standaloneWoofer)
                caps.absMaxEqFreq = 200;
            else
                caps.absMaxEqFreq = 20000;
            caps.absMinEqFreq = 20;

            {
                List<Frequency> l = new List<Frequency>();
                l.Add(BasicFrequency.Fs44100);
                l.Add(BasicFrequency.Fs48000);
                caps.sampleFs = l;
            }
            {
                List<Profile> l = new List<Profile>();
                l.Add(BasicProfile.Config1);
                caps.profiles = l;
            }
            {
                List<Speaker> l = new List<Speaker>();
                l.Add(BasicSpeaker.FrontLeft);
                l.Add(BasicSpeaker.FrontRight);
                l.Add(BasicSpeaker.Subwoofer);
                caps.speakers = l;
            }
            {
                List<SpeakerCombination> l = new List<SpeakerCombination>();
                l.Add(BasicSpeakerCombination.Subwoofer);
                l.Add(BasicSpeakerCombination.Fronts);
                caps.combinations = l;
            }
            // arc values
            caps.chirpInfo.numberOfSamples = (uint)System.Math.Pow(2.0, 16.0);
            caps.chirpInfo.samplingFrequency = 48000;
            // With numberOfSamples = 65536, f1 = 816000 / 65536 ≈ 12.45 and f2 = 48000 × 31569 /
            // 65536 ≈ 23121.8; f2 depends on samplingFrequency set just above, so changing that
            // value moves f2.
            caps.chirpInfo.f1 = 816000.0 / caps.chirpInfo.numberOfSamples;
            caps.chirpInfo.f2 = (caps.chirpInfo.samplingFrequency * 31569.0) / caps.chirpInfo.numberOfSamples;

            caps.allowDynamicHighpass = true;
            caps.canMeasureWithArcOn = false;
            caps.canMeasureWithBassManagementOn = false;

            // Partial balancing uses only the two fronts as the reference set; UH4f sets this list
            // to null.
            caps.levelBalanceMode = LEVEL_MODES.PARTIAL;
            {
                List<Speaker> l = new List<Speaker>();
                l.Add(BasicSpeaker.FrontLeft);
                l.Add(BasicSpeaker.FrontRight);
                caps.speakers_for_reference_level = l;
            }
            
            return caps;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getPreMeasCommands(ref List<Command> preSetupCommands, ref PreMeasurementInfo info)
        {
            // The same object is passed to both commands and returned through info;
            // getMeasurementInfoFromUser later casts info back and reads hasSubConnected, left and
            // right from it.
            UniFiBasePreMeasurementInfo preInfo = new UniFiBasePreMeasurementInfo();
            info = preInfo;
            preSetupCommands = new List<Command>(2);

            preSetupCommands.Add(new CheckIfSubConnectedCommand(preInfo));
            preSetupCommands.Add(new CheckLSRSwitchCommand(preInfo));

            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getMeasurementInfoFromUser(IWin32Window parent, ref List<MeasurementInfo> measurementList, ref List<Command> setupCommands, ref MeasurementContext context, PreMeasurementInfo info)
        {
            // Without pre-measurement info, fixed values (no sub, no left, no right, last flag
            // true) replace the detected ones; a non-null info of another type makes the cast
            // below throw InvalidCastException.
            if (info != null)
            {
                UniFiBasePreMeasurementInfo uniFiInfo = (UniFiBasePreMeasurementInfo)info;
                UniFiBaseMeasInfo measInfo = new UniFiBaseMeasInfo(uniFiInfo.hasSubConnected, uniFiInfo.left, uniFiInfo.right, false);
                measurementList = UniFiBaseSpeakerMeasInfo.FromUniFiBaseMeasInfo(measInfo, ref setupCommands);
            }
            else
            {
                UniFiBaseMeasInfo measInfo = new UniFiBaseMeasInfo(false, false, false, true);
                measurementList = UniFiBaseSpeakerMeasInfo.FromUniFiBaseMeasInfo(measInfo, ref setupCommands);
            }

            // The context carries no data; WriteXmlMeasurementContext writes nothing for it and
            // ReadXmlMeasurementContext just recreates an empty one.
            context = new UniFiBaseMeasurementContext();
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getTargetCustomizationInfoFromUser(IWin32Window parent, Dictionary<Profile, List<SpeakerCombination>> spkrList, AutoDetector autoDetector, ref Dictionary<Profile, TargetCustomizationInfo> custInfo, Dictionary<Profile, double> refLevel, Dictionary<Profile, double> refLevelOffset, Dictionary<Profile, Dictionary<Speaker, double>> spkrLevels)
        {
            // Only the single Config1 profile is accepted. Existing customization is shown as it
            // is; defaults are made only when none was given.
            if (spkrList.ContainsKey(BasicProfile.Config1) && spkrList.Count == 1)
            {
                // The same caps drive both the default customization and the window, so woofer
                // limits apply to both.
                EqCaps caps = getCaps();
                if (custInfo == null)
                {
                    custInfo = new Dictionary<Profile, TargetCustomizationInfo>();
                    custInfo.Add(BasicProfile.Config1, ProcessorHelpers.MakeDefaultCustomizationInfo(spkrList[BasicProfile.Config1], BasicProfile.Config1.Name, caps));
                }
                // The woofer path swaps the bass speaker to UltraHybrid and uses the woofer
                // crossover range and label table; the label tables are turned into
                // value-to-string dictionaries for the window.
                EvsaVioTargetCustomization custWin = new EvsaVioTargetCustomization(new EvsaVioTargetCustomization.Info(caps, BasicProfile.Config1, standaloneWoofer ? BasicSpeaker.UltraHybrid : BasicSpeaker.Subwoofer, null,
                    standaloneWoofer ? UniFiStaticHelpers.GetValidCrossoverRangeWoofer() : UniFiStaticHelpers.GetValidCrossoverRange(),
                    (standaloneWoofer ? UniFiStaticHelpers.crossoverStringsWoofer : UniFiStaticHelpers.crossoverStrings).Data().ToDictionary(e => e.value, e => e.@string),
                    UniFiStaticHelpers.hpOrder.Data().ToDictionary(e => e.value, e => e.@string), true),
                    autoDetector, custInfo, refLevel, refLevelOffset, spkrLevels);
                // The window is disposed when the modal dialog closes; the result is true only
                // when the user confirms with OK.
                using (custWin)
                {
                    return DialogResult.OK == custWin.ShowDialog(parent);
                }
            }
            else
                throw new ArgumentException("Must include all profiles in the customization window");
        }

        public override void getAutoTargetCustomizationInfo(IWin32Window parent, Dictionary<Profile, List<SpeakerCombination>> spkrList, AutoDetector autoDetector, ref Dictionary<Profile, TargetCustomizationInfo> custInfo, Dictionary<Profile, double> refLevel)
        {
            // Any speaker list other than exactly one entry for Config1 throws ArgumentException,
            // matching the dialog version.
            if (spkrList.ContainsKey(BasicProfile.Config1) && spkrList.Count == 1)
            {
                // Unlike the dialog version, any custInfo passed in is discarded and replaced with
                // fresh defaults.
                custInfo = new Dictionary<Profile, TargetCustomizationInfo>();
                EqCaps caps = getCaps();
                // The chained assignment stores the default entry and keeps a reference to it, so
                // autoDetect works on the same object that ends up in custInfo.
                TargetCustomizationInfo cust = custInfo[BasicProfile.Config1] = ProcessorHelpers.MakeDefaultCustomizationInfo(spkrList[BasicProfile.Config1], BasicProfile.Config1.Name, caps);
                List<uint> crossovers;
                if (standaloneWoofer)
                    crossovers = UniFiBasePrivate.UniFiStaticHelpers.GetValidCrossoverRangeWoofer();
                else
                    crossovers = UniFiBasePrivate.UniFiStaticHelpers.GetValidCrossoverRange();
                // refLevel must hold an entry for Config1, otherwise the indexer throws
                // KeyNotFoundException.
                autoDetector.autoDetect(parent, BasicProfile.Config1, crossovers, null, cust, refLevel[BasicProfile.Config1]);
            }
            else
                throw new ArgumentException("Must include all profiles when auto detecting");
        }

        public override ProcessorFirmware GetFirmwareReprogrammer()
        {
            // The reprogrammer receives this model's identity values plus the power-command flag.
            return new UniFiProcessorFirmware(Name, ProductCode, PackageVersion, PackageName, enableSystemPowerCommands);
        }

        /// <summary>
        /// Each non-woofer model returns the same list of ten singletons, including itself; the
        /// woofer's family is UH4f alone.
        /// </summary>
        public override List<Processor> getFamily()
        {
            List<Processor> l = new List<Processor>();
            if (standaloneWoofer)
                l.Add(UH4f.singleton);

            else
            {
                l.Add(UniFiAmpEv.singleton);
                l.Add(UniFiBsEv.singleton);
                l.Add(UniFiTtEv.singleton);
                l.Add(PwAmp.singleton);
                l.Add(Pw600.singleton);
                l.Add(Pw800.singleton);
                l.Add(PwLink.singleton);
                l.Add(Forte.singleton);
                l.Add(Bravado.singleton);
                l.Add(Unison.singleton);
            }
            return l;
        }
        public override List<Command> getUploadCommands(SystemEq eq, SpeakerConfiguration spkrConfig, MeasurementContext context)
        {
            // Checks only in debug builds that the caller already holds this lock.
            Debug.Assert(FentetiaProc.isLocked());

            List<Command> uploadCmds = new List<Command>();

            EqCaps caps = getCaps();
            // Starts the whole-image CRC at its initial value; AddImageCommands folds every data
            // byte into it.
            uint crc = StaticHelper.CalculateCrc32();

            // The channel count decides the image header size in AddImageCommands: 8 bytes for one
            // channel, 12 for two.
            uint chanCount;
            if (standaloneWoofer)
                chanCount = 1;
            else
                chanCount = 2;

            // Erasing comes first; PRGS1? is the query paired with this command.
            uploadCmds.Add(new CommandHelper("PRGS11", "PRGS1?", "Erasing old coefficients..."));
            // Records index 1, just after the erase, so the header block built last is still
            // inserted before every data block.
            int progSuccessCommandIndex = uploadCmds.Count;

            // calculate the number of low pass filters to add for each profile + speaker + frequency if this is not a wooder
            int lowPassCount;
            // Reserves 12 words per combination and sampling frequency for the crossover filters;
            // with 2 combinations and 2 rates that is 2 × 2 × 12 = 48 words.
            if (standaloneWoofer)
                lowPassCount = 0;
            else
                lowPassCount = caps.combinations.Count * caps.sampleFs.Count * 12;

            // create the data and
            List<Frequency> supportedSamplingFrequencies = caps.sampleFs;
            List<Speaker> allSpeakers = caps.speakers;
            uint biquadCount = caps.biqCount;
            // Size in bytes is words × 4 (the << 2): for the base caps, 3 speakers × 2 rates × 10
            // biquads × CoefficientCount words plus 48 crossover words. The size covers one
            // profile, and caps.profiles holds only Config1.
            byte[] data = new byte[(allSpeakers.Count * supportedSamplingFrequencies.Count * (int)(biquadCount) * UniFiBaseBiquad.CoefficientCount
                                    +  lowPassCount) << 2];
            // Write cursor in bytes; FillBytesLE returns the advanced position after each 4-byte
            // word.
            uint dataLength = 0;

            // The image order is fixed: for each profile, all speakers for each rate in caps
            // order, then every combination for each rate.
            foreach (Profile p in caps.profiles)
            {
                // Becomes true if any subwoofer channel in this profile has an EQ; it decides
                // below whether the fronts use the customized crossover.
                bool isSubUsed = false;
                foreach (Frequency freq in supportedSamplingFrequencies)
                {
                    foreach (Speaker spkr in allSpeakers)
                    {

                        UniFiBaseChanEq bqSet;

                        // A null result means this speaker has no EQ at this profile and rate.
                        ChanEq spkrEq = eq.TryGetChanEq(p, spkr, freq);
                        if (spkrEq != null)
                        {
                            double level = spkrConfig.level(p, spkr);
                            if (spkr.IsSub)
                            {
                                level += spkrConfig.TargetCustomizations[p].RoomGain;
                            }
                            // The level in dB, plus room gain for subs, becomes a linear gain via
                            // exp(ln 10 × dB / 20) = 10^(dB/20); for example −6 dB gives about
                            // 0.501.
                            bqSet = new UniFiBaseChanEq(spkrEq, Math.Exp(Math.Log(10) * level / 20));
                        }
                        else
                        {
                            // A placeholder set of biqCount biquads keeps every speaker slot the
                            // same size, so later data stays at the offsets the buffer size
                            // assumes.
                            bqSet = new UniFiBaseChanEq((int)(biquadCount));
                        }

                        foreach (UniFiBaseBiquad b in bqSet.biquads)
                        {
                            uint[] coeffs = b.GetCoeffs();
                            for (int i = 0; i < coeffs.Length; i++)
                            {
                                // Each coefficient word is appended as four little-endian bytes.
                                dataLength = FormatHelper.FillBytesLE(data, dataLength, coeffs[i]);
                            }
                        }
                        if (spkr.IsSub)
                            isSubUsed |= spkrEq != null;
                    }
                }

                // do the low pass if this is not a standalone woofer
                if (!standaloneWoofer)
                {
                    // This crossover section follows the channel EQs of the same profile in the
                    // image.
                    foreach (SpeakerCombination sc in caps.combinations)
                    {
                        foreach (Frequency freq in supportedSamplingFrequencies)
                        {
                            ChanEq target;
                            uint crossover;

                            // The subwoofer combination always gets 500; fronts use the customized
                            // crossover only when the customization has that combination and a sub
                            // EQ was written, otherwise 120. With no sub measured, fronts get a
                            // 120 Hz high-pass.
                            if (sc.IsSub)
                                crossover = 500;
                            else
                            {
                                if (spkrConfig.TargetCustomizations[p].contains(sc) && isSubUsed)
                                    crossover = spkrConfig.TargetCustomizations[p].get_Crossover(sc);
                                else
                                    crossover = 120;
                            }

                            if (sc.IsSub)
                            {
                                // Subs get a squared second-order low-pass and fronts a
                                // second-order high-pass, both computed for this sampling rate.
                                target = EqGen.MakeSubwooferLowPass_2ndOrderSquared(2, crossover, freq.Hertz);
                            }
                            else
                            {
                                target = EqGen.MakeSpeakerHighpass_2ndOrder(2, crossover, freq.Hertz);
                            }
                            // Unity gain, since the speaker levels were already applied to the
                            // channel EQs above.
                            UniFiBaseChanEq bqSet = new UniFiBaseChanEq(target, 1);

                            foreach (UniFiBaseBiquad b in bqSet.biquads)
                            {
                                uint[] coeffs = b.GetCoeffs();
                                for (int i = 0; i < coeffs.Length; i++)
                                {
                                    dataLength = FormatHelper.FillBytesLE(data, dataLength, coeffs[i]);
                                }
                            }
                        }
                    }
                }
            }


            // The erase command and the running CRC hand over to the shared image builder.
            return AddImageCommands(uploadCmds, progSuccessCommandIndex, data, chanCount, crc);
        }

        /// <summary>
        /// Sends a coefficient image: its 128-byte PRGB1 blocks, the PRGF11 startup record, and the
        /// header (CRC, length, channel count) inserted at progSuccessCommandIndex.
        /// </summary>
        internal static List<Command> AddImageCommands(List<Command> uploadCmds, int progSuccessCommandIndex, byte[] data, uint chanCount, uint crc)
        {
            // Each PRGB1 command carries at most 128 data bytes.
            const int MEMORY_BLOCK_WRITE_SIZE = 128;

            // The header holds CRC and total length (8 bytes); with two or more channels a 32-bit
            // channel count follows (12 bytes).
            uint headerSize = (chanCount < 2) ? 8u : 12u; // size of the header in bytes

            // Block count is the ceiling of length / 128; 300 bytes give 3 blocks of 128, 128 and
            // 44.
            for (int i = 0; i < ((data.Length + MEMORY_BLOCK_WRITE_SIZE - 1) / MEMORY_BLOCK_WRITE_SIZE); i++)
            {
                // Data addresses start after the header, which sits at address 0; with a 12-byte
                // header block 1 starts at 140.
                uint currentAddr = (uint)i * MEMORY_BLOCK_WRITE_SIZE + headerSize;

                // figure out how many bytes to send
                int bytesUsedForData;
                // Only a final partial block uses the remainder; when the length is an exact
                // multiple of 128 the last block is full.
                if ((i + 1) * MEMORY_BLOCK_WRITE_SIZE > data.Length)
                    bytesUsedForData = data.Length % MEMORY_BLOCK_WRITE_SIZE;
                else
                    bytesUsedForData = MEMORY_BLOCK_WRITE_SIZE;

                // get the request values
                System.Diagnostics.Debug.Assert(bytesUsedForData != 0, "bytes on this line must not be 0");
                // blockCrc covers only this block, while crc keeps running over the whole image
                // from the caller's start value.
                uint blockCrc = StaticHelper.CalculateCrc32();
                String hex = "";
                for (int j = 0; j < bytesUsedForData; j++)
                {
                    byte d = data[i * MEMORY_BLOCK_WRITE_SIZE + j];
                    crc = StaticHelper.CalculateCrc32(d, crc);
                    blockCrc = StaticHelper.CalculateCrc32(d, blockCrc);
                    // Two uppercase hex digits per byte, so a 128-byte block yields 256
                    // characters.
                    hex += d.ToString("X2");
                }
                blockCrc = StaticHelper.FlipCrc(blockCrc);
                // Address as 8 hex digits, byte count as 4, then the data and the finalized block
                // CRC; there is no query, and the progress text counts blocks from 1.
                uploadCmds.Add(new CommandHelper(FormatHelper.Format("PRGB1{0:X8}{1:X4}{2}{3:X8}", currentAddr, bytesUsedForData, hex, blockCrc), null, FormatHelper.Format("Programming block {0}", (i + 1).ToString())));
            }

            // The image CRC covers data bytes only; header bytes are never added to it.
            crc = StaticHelper.FlipCrc(crc);
            // The total length includes the header, so it equals header size plus data length.
            uint totalLength = (uint)data.Length + headerSize;
            uploadCmds.Add(new CommandHelper(FormatHelper.Format("PRGF11{0:X8}{1:X8}", totalLength, crc), null, "Setting startup information..."));

            // make the CRC for the header
            uint headerCrc = StaticHelper.CalculateCrc32();

            string headerData = "";
            // Little-endian fields: CRC in bytes 0–3, total length in bytes 4–7, channel count in
            // bytes 8–11 when present.
            byte[] headerDataArr = new byte[headerSize];
            headerDataArr[0] = (byte)crc;
            headerDataArr[1] = (byte)(crc >> 8);
            headerDataArr[2] = (byte)(crc >> 16);
            headerDataArr[3] = (byte)(crc >> 24);
            headerDataArr[4] = (byte)(totalLength);
            headerDataArr[5] = (byte)(totalLength >> 8);
            headerDataArr[6] = (byte)(totalLength >> 16);
            headerDataArr[7] = (byte)(totalLength >> 24);
            if (chanCount >= 2)
            {
                headerDataArr[8] = (byte)(chanCount);
                headerDataArr[9] = (byte)(chanCount >> 8);
                headerDataArr[10] = (byte)(chanCount >> 16);
                headerDataArr[11] = (byte)(chanCount >> 24);
            }
            // The header gets its own CRC, built the same way as a block CRC.
            for (int j = 0; j < headerSize; j++)
            {
                byte b = headerDataArr[j];
                headerCrc = StaticHelper.CalculateCrc32(b, headerCrc);
                headerData += b.ToString("X2");
            }
            headerCrc = StaticHelper.FlipCrc(headerCrc);

            // The header is written at address 0, and inserting it at the recorded index shifts
            // every later command back by one; it has no progress text.
            uploadCmds.Insert(progSuccessCommandIndex, new CommandHelper(FormatHelper.Format("PRGB1{0:X8}{1:X4}{2}{3:X8}", 0, headerSize, headerData, headerCrc), null, null));

            return uploadCmds;
        }

        public override List<Command> getEraseARCCommands()
        {
            // not supported
            return null;
        }

        /// <summary>
        /// ArcEn is always sent. When measuring, power-on follows only if enabled (UH4f disables
        /// it), and the processing stage is switched off last.
        /// </summary>
        public override List<Command> getArcModeEnterCommand([MarshalAs(UnmanagedType.U1)] bool measuring)
        {
            List<Command> commands = new List<Command>();

            // enter the measurement mode
            commands.Add(StaticHelper.ArcEn);

            if (measuring)
            {
                // start the system running
                if (enableSystemPowerCommands)
                    commands.Add(StaticHelper.PwrOn);

                // make sure the processing stage of the filter is off to improve performance
                commands.Add(StaticHelper.ArcProcessingDis);
            }
            return commands;
        }

        /// <summary>
        /// Exit sends only ArcDis; it does not send a power or processing command to undo what
        /// entering added.
        /// </summary>
        public override List<Command> getArcModeExitCommand()
        {
            List<Command> commands = new List<Command>();

            // exit the measurement mode
            commands.Add(StaticHelper.ArcDis);

            return commands;
        }

        /// <summary>
        /// Both chirp methods delegate to static helpers on UniFiBaseSpeakerMeasInfo.
        /// </summary>
        public override List<Command> getStopArcChirpCommand()
        {
            return UniFiBaseSpeakerMeasInfo.getStopArcChirpCommand();
        }

        public override List<Command> getArcChirpCommand(Speaker s)
        {
            return UniFiBaseSpeakerMeasInfo.getArcChirpCommand(s);
        }

        /// <summary>
        /// Returns null, so no reference-level query command is offered.
        /// </summary>
        public override CommandWithResult getRefLevelQuery()
        {
            return null;
        }

        /// <summary>
        /// The argument is ignored; the answer is always the caps profile list, here just Config1.
        /// </summary>
        public override List<Profile> getSimilarProfiles(List<Profile> p)
        {
            EqCaps caps = getCaps();
            return caps.profiles;
        }

        /// <summary>
        /// Any profile and context map to the first caps profile, Config1.
        /// </summary>
        public override Profile getSimilarProfile(Profile p, MeasurementContext context)
        {
            EqCaps caps = getCaps();
            return caps.profiles[0];
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetCanAudioStreamIp()
        {
            return false;
        }

        /// <summary>
        /// Attribute names used by readers and writers: nP profile, F frequency, nS speaker, nC
        /// combination; each reader uses the same name its writer uses.
        /// </summary>
        public override Profile ReadXmlProfile(XmlReader reader)
        {
            return ProcessorHelpers.ReadBasicProfile(reader, "nP");
        }

        public override void WriteXmlProfile(XmlWriter writer, Profile p)
        {
            writer.WriteAttributeString("nP", p.Name);
        }

        public override Frequency ReadXmlFrequency(XmlReader reader)
        {
            return ProcessorHelpers.ReadBasicFrequency(reader, "F");
        }

        public override void WriteXmlFrequency(XmlWriter writer, Frequency p)
        {
            // XmlConvert writes the rate in culture-independent form, matching the attribute read
            // by ReadXmlFrequency.
            writer.WriteAttributeString("F", XmlConvert.ToString(p.Hertz));
        }

        public override Speaker ReadXmlSpeaker(XmlReader reader)
        {
            return ProcessorHelpers.ReadBasicSpeaker(reader, "nS");
        }

        public override void WriteXmlSpeaker(XmlWriter writer, Speaker p)
        {
            writer.WriteAttributeString("nS", p.Name);
        }

        public override SpeakerCombination ReadXmlSpeakerCombination(XmlReader reader)
        {
            return ProcessorHelpers.ReadBasicSpeakerCombination(reader, "nC");
        }

        public override void WriteXmlSpeakerCombination(XmlWriter writer, SpeakerCombination p)
        {
            writer.WriteAttributeString("nC", p.Name);
        }

        /// <summary>
        /// listenerPos starts at 0 and is passed by reference to the attribute reader; the casts
        /// below throw if the helpers return non-basic types.
        /// </summary>
        public override MeasurementInfo ReadXmlMeasurementInfo(XmlReader reader)
        {
            uint listenerPos = 0;
            ProcessorHelpers.ReadUInt32Attribute(reader, "Pos", ref listenerPos);
            BasicProfile p = (BasicProfile)(ReadXmlProfile(reader));
            BasicSpeaker s = (BasicSpeaker)(ReadXmlSpeaker(reader));
            return new UniFiBaseSpeakerMeasInfo(s, p, listenerPos);
        }

        public override void WriteXmlMeasurementInfo(XmlWriter writer, MeasurementInfo p)
        {
            UniFiBaseSpeakerMeasInfo info = (UniFiBaseSpeakerMeasInfo)p;
            {
                // Desc shows the position 1-based (stored 0 becomes "Position #1") and is not read
                // back; Pos below keeps the 0-based value that ReadXmlMeasurementInfo restores.
                uint n = info.getListenerPosition() + 1;
                writer.WriteAttributeString("Desc", "Position #" + n.ToString() + " " + info.getProfile().ToString() + " " + info.getSpeaker().ToString());
            }
            {
                uint n = info.getListenerPosition();
                writer.WriteAttributeString("Pos", XmlConvert.ToString(n));
            }

            WriteXmlProfile(writer, info.getProfile());
            WriteXmlSpeaker(writer, info.getSpeaker());
        }

        /// <summary>
        /// The context has no content: after the start tag, a directly following end tag at the
        /// same or greater depth is consumed.
        /// </summary>
        public override MeasurementContext ReadXmlMeasurementContext(XmlReader reader)
        {
            int startDepth = reader.Depth;
            MeasurementContext context = new UniFiBaseMeasurementContext();
            reader.ReadStartElement();

            if (reader.NodeType == XmlNodeType.EndElement && startDepth <= reader.Depth)
                reader.ReadEndElement();

            return context;
        }

        public override void WriteXmlMeasurementContext(XmlWriter writer, MeasurementContext eq)
        {
            // The cast only checks the context type and throws InvalidCastException for other
            // kinds; nothing is written.
            UniFiBaseMeasurementContext fabricContext = (UniFiBaseMeasurementContext)eq;
        }

        /// <summary>
        /// These three identity values are handed to the firmware reprogrammer in
        /// GetFirmwareReprogrammer.
        /// </summary>
        public abstract string PackageName { get; }
        public abstract uint ProductCode { get; }
        public abstract uint PackageVersion { get; }
    }
    /// <summary>
    /// Each model is a singleton behind a private constructor; the family lists reference these
    /// static instances.
    /// </summary>
    internal sealed class UniFiAmpEv : UniFiBase
    {
        public static readonly UniFiAmpEv singleton = new UniFiAmpEv();

        // constructor
        private UniFiAmpEv(): base()
        {
        }

        // overrides
        public override String Name { get { return "PW AMP"; } }
        public override String Model { get { return "Uni-Fi AMP-EV"; } }

        public override String PackageName { get { return "PW AMP"; } }
        public override uint ProductCode { get { return 1; } }
        public override uint PackageVersion { get { return 2; } }
    }

    internal sealed class UniFiBsEv : UniFiBase
    {
        public static readonly UniFiBsEv singleton = new UniFiBsEv();

        // constructor
        private UniFiBsEv(): base()
        {
        }

        // overrides
        public override String Name { get { return "PW 600"; } }
        public override String Model { get { return "Uni-Fi BS-EV"; } }

        public override String PackageName { get { return "PW 600"; } }
        public override uint ProductCode { get { return 2; } }
        public override uint PackageVersion { get { return 2; } }
    }

    internal sealed class UniFiTtEv : UniFiBase
    {
        public static readonly UniFiTtEv singleton = new UniFiTtEv();

        // constructor
        private UniFiTtEv() : base()
        {
        }

        // overrides
        public override String Name { get { return "PW 800"; } }
        public override String Model { get { return "Uni-Fi TT-EV"; } }

        public override String PackageName { get { return "PW 800"; } }
        public override uint ProductCode { get { return 3; } }
        public override uint PackageVersion { get { return 2; } }
    }


    /// <summary>
    /// Shares Name, PackageName and ProductCode 1 with UniFiAmpEv, so both hand the same identity
    /// to the firmware reprogrammer; only Model differs.
    /// </summary>
    internal sealed class PwAmp : UniFiBase
    {
        public static readonly PwAmp singleton = new PwAmp();

        // constructor
        private PwAmp() : base()
        {
        }

        // overrides
        public override String Name { get { return "PW AMP"; } }
        public override String Model { get { return "PW AMP"; } }

        public override String PackageName { get { return "PW AMP"; } }
        public override uint ProductCode { get { return 1; } }
        public override uint PackageVersion { get { return 2; } }
    }

    /// <summary>
    /// Same Name, PackageName and ProductCode 2 as UniFiBsEv; only Model differs.
    /// </summary>
    internal sealed class Pw600 : UniFiBase
    {
        public static readonly Pw600 singleton = new Pw600();

        // constructor
        private Pw600() : base()
        {
        }

        // overrides
        public override String Name { get { return "PW 600"; } }
        public override String Model { get { return "PW 600"; } }

        public override String PackageName { get { return "PW 600"; } }
        public override uint ProductCode { get { return 2; } }
        public override uint PackageVersion { get { return 2; } }
    }

    /// <summary>
    /// Same Name, PackageName and ProductCode 3 as UniFiTtEv; only Model differs.
    /// </summary>
    internal sealed class Pw800 : UniFiBase
    {
        public static readonly Pw800 singleton = new Pw800();

        // constructor
        private Pw800() : base()
        {
        }

        // overrides
        public override String Name { get { return "PW 800"; } }
        public override String Model { get { return "PW 800"; } }

        public override String PackageName { get { return "PW 800"; } }
        public override uint ProductCode { get { return 3; } }
        public override uint PackageVersion { get { return 2; } }
    }

    internal sealed class UH4f : UniFiBase
    {
        public static readonly UH4f singleton = new UH4f();

        // constructor
        private UH4f()
            : base()
        {
            // These assignments run after the base constructor's defaults, switching this model to
            // the woofer path without power commands.
            enableSystemPowerCommands = false;
            standaloneWoofer = true;

        }

        // overrides
        public override String Name { get { return "Persona 9H"; } }
        public override String Model { get { return "Persona 9H"; } }
        public override String PackageName { get { return "UH4f"; } }
        public override uint ProductCode { get { return 4; } }
        public override uint PackageVersion { get { return 2; } }

        // do some magic for the woofer
        public sealed override EqCaps getCaps()
        {
            // Starts from the base caps, already limited to 200 Hz by the woofer flag, then
            // narrows to 48 kHz, one UltraHybrid speaker, the Subwoofer combination and no
            // reference speakers. The upload image then holds 1 × 1 × 10 × CoefficientCount words
            // and no crossover words.
            EqCaps ret = base.getCaps();
            {
                List<Frequency> l = new List<Frequency>();
                l.Add(BasicFrequency.Fs48000);
                ret.sampleFs = l;
            }
            {
                List<Speaker> l = new List<Speaker>();
                l.Add(BasicSpeaker.UltraHybrid);
                ret.speakers = l;
            }
            {
                List<SpeakerCombination> l = new List<SpeakerCombination>();
                l.Add(BasicSpeakerCombination.Subwoofer);
                ret.combinations = l;
            }
            ret.speakers_for_reference_level = null;
            return ret;
        }

        // special measurement logic with a woofer
        [return: MarshalAs(UnmanagedType.U1)]
        public sealed override bool getPreMeasCommands(ref List<Command> preSetupCommands, ref PreMeasurementInfo info)
        {
            // Returns false without assigning either ref argument, so both keep the values the
            // caller passed in.
            return false;
        }


    }

    /// <summary>
    /// Product codes 5 to 8 (PwLink, Forte, Bravado, Unison) are each used by exactly one model.
    /// </summary>
    internal sealed class PwLink : UniFiBase
    {
        public static readonly PwLink singleton = new PwLink();

        // constructor
        private PwLink() : base()
        {
        }

        // overrides
        public override String Name { get { return "PW LINK"; } }
        public override String Model { get { return "PW LINK"; } }

        public override String PackageName { get { return "PW LINK"; } }
        public override uint ProductCode { get { return 5; } }
        public override uint PackageVersion { get { return 2; } }
    }

    internal sealed class Forte : UniFiBase
    {
        public static readonly Forte singleton = new Forte();

        // constructor
        private Forte()
            : base()
        {
        }

        // overrides
        public override String Name { get { return "FORTE"; } }
        public override String Model { get { return "NWA221"; } }

        public override String PackageName { get { return "FORTE"; } }
        public override uint ProductCode { get { return 6; } }
        public override uint PackageVersion { get { return 2; } }
    }

    internal sealed class Bravado : UniFiBase
    {
        public static readonly Bravado singleton = new Bravado();

        // constructor
        private Bravado()
            : base()
        {
        }

        // overrides
        public override String Name { get { return "BRAVADO"; } }
        public override String Model { get { return "NWB220"; } }

        public override String PackageName { get { return "BRAVADO"; } }
        public override uint ProductCode { get { return 7; } }
        public override uint PackageVersion { get { return 2; } }
    }

    internal sealed class Unison : UniFiBase
    {
        public static readonly Unison singleton = new Unison();

        // constructor
        private Unison()
            : base()
        {
        }

        // overrides
        public override String Name { get { return "UNISON"; } }
        public override String Model { get { return "NWL248"; } }

        public override String PackageName { get { return "UNISON"; } }
        public override uint ProductCode { get { return 8; } }
        public override uint PackageVersion { get { return 2; } }
    }
}
