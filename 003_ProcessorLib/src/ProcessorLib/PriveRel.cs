/*
 * Implements an abstract woofer processor whose pair flag decides whether a second unit is
 * included in caps, family lists, ARC commands and coefficient uploads; that unit is addressed
 * with the "F1" prefix and measured as RightWoofer. An upload packs biquad coefficients into a
 * flat byte buffer. It then emits an erase command, an 8-byte header block, CRC-checked data
 * blocks of up to 128 bytes, and a final command carrying the total length and data CRC.
 * Measurement and XML persistence delegate to PriveRel helper types, and sealed singleton
 * subclasses supply only names, product codes and package versions.
 */
#define DEBUG
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace ProcessorLib
{
    internal abstract class PriveRel : Processor
    {
        /// <summary>
        /// Fixed at construction: the X2 subclasses pass true and the single-unit subclasses pass
        /// false.
        /// </summary>
        private bool pair;

        public abstract string PackageName
        {
            get;
        }

        public abstract uint ProductCode
        {
            get;
        }

        public abstract uint PackageVersion
        {
            get;
        }

        protected PriveRel([MarshalAs(UnmanagedType.U1)] bool pair)
        {
            this.pair = pair;
        }

        /// <summary>
        /// Builds the full coefficient upload for one unit or, when pair is set, for both units
        /// merged into one list.
        /// </summary>
        public override List<Command> getUploadCommands(SystemEq eq, SpeakerConfiguration spkrConfig, MeasurementContext context)
        {
            // double the commands if this is a pair
            if (pair)
            {
                List<Command> rv = new List<Command>();
                List<Command> firstSet = getUploadCommands(eq, spkrConfig, context, BasicSpeaker.LeftWoofer, "");
                List<Command> secondSet = getUploadCommands(eq, spkrConfig, context, BasicSpeaker.RightWoofer, "F1");
                // Example: [S2,H2,B2,F2] for the F1 unit and [S1,H1,B1,F1] for the other become
                // [S2,H2,B2,S1,H1,B1,F2,F1]. Both PRGF11 startup-information commands therefore
                // run after all blocks of both units are written.
                Command saveCmd = secondSet[secondSet.Count - 1];
                secondSet.RemoveAt(secondSet.Count - 1);

                rv.AddRange(secondSet);
                rv.AddRange(firstSet);
                rv.Insert(rv.Count - 1, saveCmd);

                return rv;
            }
            else
            {
                return getUploadCommands(eq, spkrConfig, context, BasicSpeaker.LeftWoofer, "");
            }
        }

        /// <summary>
        /// Builds the commands for one unit: speaker selects which channel is read from eq, and
        /// prepend goes before every command string. The list ends with erase, header, data blocks
        /// in address order, then PRGF11; the pair merge relies on PRGF11 being last.
        /// </summary>
        protected List<Command> getUploadCommands(SystemEq eq, SpeakerConfiguration spkrConfig, MeasurementContext context, Speaker spkr, string prepend)
        {
            List<Command> rv = new List<Command>();

            uint computed;
            int i;

            EqCaps caps = getCaps();

            // WRITE THE DATA
            computed = CRC32Tables.initialValue;

            // PRGS1ListPos records the index right after the erase command, where the header is
            // inserted once the data CRC is known.
            rv.Add(new CommandHelper(prepend + "PRGS11", prepend + "PRGS1?", "Erasing old coefficients..."));
            int PRGS1ListPos = rv.Count;

            uint biquadCount = caps.biqCount;
            List<Frequency> sampleRates = caps.sampleFs;

            uint offset = 0;
            // Sized as sample-rate count × biquad count × coefficients per biquad × 4 bytes, with
            // each coefficient stored as a 32-bit value.
            byte[] buf = new byte[sampleRates.Count * biquadCount * PriveRelBiquad.CoefficientCount * sizeof(UInt32)];


            foreach (Profile profile in caps.profiles)
            {
                foreach (Frequency fs in sampleRates)
                {
                    // When eq has no channel for this profile, speaker and rate, a PriveRelChanEq
                    // constructed from the biquad count alone is written in its place.
                    ChanEq maybeChanEq = eq.TryGetChanEq(profile, spkr, fs);
                    PriveRelChanEq optimalChanEq;
                    if (maybeChanEq != null)
                    {
                        optimalChanEq = new PriveRelChanEq(maybeChanEq);
                    }
                    else
                    {
                        optimalChanEq = new PriveRelChanEq((int)biquadCount);
                    }
                    foreach (PriveRelBiquad b in optimalChanEq.biquads)
                    {
                        foreach (uint i32 in b.GetCoeffs())
                        {
                            // Coefficients are packed back to back, and the value returned by
                            // FillBytesLE becomes the next write offset.
                            offset = FormatHelper.FillBytesLE(buf, offset, i32);
                        }
                    }
                }
            }


            // 128 byte packets
            const int BLOCK_SIZE = 128;
            // Each block covers up to 128 bytes of buf, but device addresses start 8 bytes later
            // because the 8-byte header sits at address 0; DATA_SIZE is 128 minus that 8.
            const int DATA_SIZE = BLOCK_SIZE - 8;

            // The block count rounds up: 200 bytes of buf give (200 + 127) / 128 = 2 blocks, and
            // an empty buf gives none.
            for (int blockindex = 0; blockindex < (buf.Length + BLOCK_SIZE - 1) / BLOCK_SIZE; blockindex++)
            {
                uint blockCrc = CRC32Tables.initialValue;

                int thisByteCount;
                // bufferPosition is the device address sent with the block, 8 past the block's
                // start in buf. Block 0 goes to address 8 and block 1 to address 136.
                int bufferPosition = blockindex * BLOCK_SIZE + 8;
                // The test amounts to blockindex × 128 + 128 <= buf.Length, meaning a full block
                // still fits. Otherwise the last block takes the remainder, e.g. 200 % 128 = 72
                // bytes.
                if (bufferPosition + DATA_SIZE <= buf.Length)
                {
                    thisByteCount = BLOCK_SIZE;

                }
                else
                {
                    thisByteCount = buf.Length % BLOCK_SIZE;
                }


                // Because DEBUG is defined at the top of the file, this assert is compiled in for
                // every build of this file.
                Debug.Assert(thisByteCount != 0, "bytes on this line must not be 0");

                string hex = "";
                for (i = 0; i < thisByteCount; i++)
                {
                    // Subtracting 8 undoes the address offset, so the byte read is buf[blockindex
                    // × 128 + i]. Each byte feeds both the running CRC of the whole buffer and
                    // this block's own CRC.
                    byte thisByte = buf[i + bufferPosition - 8];
                    computed = CRC32Tables.calcNext(thisByte, computed);
                    blockCrc = CRC32Tables.calcNext(thisByte, blockCrc);
                    hex += thisByte.ToString("X2");
                }

                // The block CRC is complemented unless CRC32Tables.noInvert is set, the same
                // finishing step applied to the whole-buffer and header CRCs.
                blockCrc = CRC32Tables.noInvert ? blockCrc : ~blockCrc;

                // The command is prepend + "PRGB1" followed by the address as 8 hex digits, the
                // byte count as 4, the data at 2 hex digits per byte, and the block CRC as 8. No
                // query string is given.
                rv.Add(new CommandHelper(FormatHelper.Format(prepend + "PRGB1{0:X8}{1:X4}{2}{3:X8}", bufferPosition, thisByteCount, hex, blockCrc), null, FormatHelper.Format("Programming block {0}", blockindex + 1)));
            }



            // Write length and CRC of the data
            computed = CRC32Tables.noInvert ? computed : ~computed;

            // PRGF11 carries the total image length, including the 8-byte header, and the CRC over
            // the data bytes only. In a pair, this is the command moved toward the end of the
            // merged list.
            rv.Add(new CommandHelper(FormatHelper.Format(prepend + "PRGF11{0:X8}{1:X8}", buf.Length + 8, computed), null, "Setting startup information..."));

            // header block (CRC and length) goes right after the erase command
            uint headerCrc = CRC32Tables.initialValue;
            // The header holds the finished data CRC in its first four bytes and the total length
            // in the last four. Both use BitConverter byte order, which follows the machine's
            // endianness.
            string headerHex = "";
            byte[] headerBytes = new byte[8];
            BitConverter.GetBytes(computed).CopyTo(headerBytes, 0);
            BitConverter.GetBytes((UInt32)(buf.Length + 8)).CopyTo(headerBytes, 4);
            for (i = 0; i < 8; i++)
            {
                // The header gets its own CRC and is not fed into the data CRC, which is already
                // final here.
                headerCrc = CRC32Tables.calcNext(headerBytes[i], headerCrc);
                headerHex += headerBytes[i].ToString("X2");
            }
            headerCrc = CRC32Tables.noInvert ? headerCrc : ~headerCrc;

            // Address 0 and length 8 place the header ahead of the first data block at address 8.
            // It can only be built now because it contains the finished data CRC.
            rv.Insert(PRGS1ListPos, new CommandHelper(FormatHelper.Format(prepend + "PRGB1{0:X8}{1:X4}{2}{3:X8}", 0, 8, headerHex, headerCrc), null, null));

            return rv;
        }




        /// <summary>
        /// Returns a new EqCaps on each call: 10 biquads per channel, EQ limits of 20 to 400, one
        /// 48 kHz rate, the Config1 profile and the subwoofer combination. RightWoofer is added to
        /// LeftWoofer only for a pair.
        /// </summary>
        public override EqCaps getCaps()
        {

            EqCaps caps = new EqCaps();

            caps.biqCount = 10;

            caps.absMaxEqFreq = 400;
            caps.absMinEqFreq = 20;
            caps.sampleFs = new List<Frequency>();
            caps.sampleFs.Add(BasicFrequency.Fs48000);

            caps.profiles = new List<Profile>();
            caps.profiles.Add(BasicProfile.Config1);

            caps.speakers = new List<Speaker>();
            caps.speakers.Add(BasicSpeaker.LeftWoofer);
            if (pair)
            {
                caps.speakers.Add(BasicSpeaker.RightWoofer);
            }

            caps.combinations = new List<SpeakerCombination>();
            caps.combinations.Add(BasicSpeakerCombination.Subwoofer);

            // The chirp uses 2^16 = 65536 samples at 48000 Hz, giving a bin spacing of 48000 /
            // 65536 ≈ 0.732, and both bounds are whole multiples of that spacing.
            caps.chirpInfo.numberOfSamples = (uint)Math.Pow(2.0, 16.0);
            caps.chirpInfo.samplingFrequency = 48000;
            // 17 bins: 17 × 48000 / 65536 ≈ 12.45.
            caps.chirpInfo.f1 = (17.0 * caps.chirpInfo.samplingFrequency) / caps.chirpInfo.numberOfSamples;
            // 31569 bins: 48000 × 31569 / 65536 ≈ 23121.8.
            caps.chirpInfo.f2 = caps.chirpInfo.samplingFrequency * 31569.0 / caps.chirpInfo.numberOfSamples;

            caps.allowDynamicHighpass = false;
            caps.canMeasureWithArcOn = false;
            caps.canMeasureWithBassManagementOn = false;

            caps.levelBalanceMode = LEVEL_MODES.PARTIAL;

            return caps;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getPreMeasCommands(ref List<Command> preSetupCommands, ref PreMeasurementInfo info)
        {
            // Returns false without touching either reference argument, so no pre-measurement
            // commands are added.
            return false;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getMeasurementInfoFromUser(IWin32Window parent, ref List<MeasurementInfo> measurementList, ref List<Command> setupCommands, ref MeasurementContext context, PreMeasurementInfo info)
        {
            // Shows nothing and ignores parent. Default measurement info is expanded by the helper
            // into the measurement list, with setupCommands passed to it by reference.
            global::PriveRel.PriveRelMeasInfo measInfo = new global::PriveRel.PriveRelMeasInfo();

            measurementList = global::PriveRel.PriveRelSpeakerMeasInfo.FromPriveRelMeasInfo(pair, measInfo, ref setupCommands);

            // The context is a fresh PriveRelMeasurementContext, and the method always reports
            // success.
            context = new global::PriveRel.PriveRelMeasurementContext();

            return true;
        }




        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getTargetCustomizationInfoFromUser(IWin32Window parent, Dictionary<Profile, List<SpeakerCombination>> spkrList, AutoDetector autoDetector, ref Dictionary<Profile, TargetCustomizationInfo> custInfo, Dictionary<Profile, double> refLevel, Dictionary<Profile, double> refLevelOffset, Dictionary<Profile, Dictionary<Speaker, double>> spkrLevels)
        {
            // Only a single Config1 profile is accepted; defaults are made only when no
            // customization was given.
            if (spkrList.ContainsKey(BasicProfile.Config1) && spkrList.Count == 1)
            {
                if (custInfo == null)
                {
                    custInfo = new Dictionary<Profile, TargetCustomizationInfo>();
                    custInfo.Add(BasicProfile.Config1, ProcessorHelpers.MakeX10DefaultCustomizationInfo(spkrList[BasicProfile.Config1], BasicProfile.Config1.Name));
                }
                // The dialog is set up for Config1 and LeftWoofer only, even for a pair. The
                // ToDictionary calls map crossover and high-pass order values to display strings
                // and throw ArgumentException on duplicate values.
                EvsaVioTargetCustomization custWin = new EvsaVioTargetCustomization(new EvsaVioTargetCustomization.Info(getCaps(), BasicProfile.Config1, BasicSpeaker.LeftWoofer, null,
                    global::PriveRel.EvsaVioStaticHelpers.GetValidCrossoverRangeWoofer(),
                    global::PriveRel.EvsaVioStaticHelpers.crossoverStringsWoofer.Data().ToDictionary(e => e.value, e => e.@string),
                    global::PriveRel.EvsaVioStaticHelpers.hpOrder.Data().ToDictionary(e => e.value, e => e.@string), true),
                    autoDetector, custInfo, refLevel, refLevelOffset, spkrLevels);
                using (custWin)
                {
                    // The using block disposes the dialog once it closes, and only an OK result
                    // counts as success.
                    return DialogResult.OK == custWin.ShowDialog(parent);
                }
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public override void getAutoTargetCustomizationInfo(IWin32Window parent, Dictionary<Profile, List<SpeakerCombination>> spkrList, AutoDetector autoDetector, ref Dictionary<Profile, TargetCustomizationInfo> custInfo, Dictionary<Profile, double> refLevel)
        {
            // Unlike the interactive version, any existing custInfo is discarded and replaced with
            // fresh Config1 defaults before auto-detection.
            if (spkrList.ContainsKey(BasicProfile.Config1) && spkrList.Count == 1)
            {
                custInfo = new Dictionary<Profile, TargetCustomizationInfo>();
                TargetCustomizationInfo custinfo = ProcessorHelpers.MakeX10DefaultCustomizationInfo(spkrList[BasicProfile.Config1], BasicProfile.Config1.Name);
                custInfo.Add(BasicProfile.Config1, custinfo);

                // refLevel must contain Config1; otherwise the indexer throws KeyNotFoundException
                // before detection starts.
                autoDetector.autoDetect(parent, BasicProfile.Config1, global::PriveRel.EvsaVioStaticHelpers.GetValidCrossoverRangeWoofer(), null, custinfo, refLevel[BasicProfile.Config1]);
            }
            else
            {
                throw new ArgumentException();
            }
        }


        /// <summary>
        /// Each call creates a new reprogrammer carrying this model's name, codes and pair flag.
        /// </summary>
        public override ProcessorFirmware GetFirmwareReprogrammer()
        {
            return new EvroNiaProcessorFirmware(Name, ProductCode, PackageVersion, PackageName, pair);
        }

        /// <summary>
        /// Returns either the four single-unit singletons or the four X2 singletons, matching this
        /// instance's pair flag, so a family never mixes single units and pairs.
        /// </summary>
        public override List<Processor> getFamily()
        {
            List<Processor> rv = new List<Processor>();
            if (pair)
            {
                rv.Add(CFS208X2.singleton);
                rv.Add(CFS209X2.singleton);
                rv.Add(CFS155X2.singleton);
                rv.Add(CC172X2.singleton);
            }
            else
            {
                rv.Add(CFS208.singleton);
                rv.Add(CFS209.singleton);
                rv.Add(CFS155.singleton);
                rv.Add(CC172.singleton);
            }

            return rv;
        }

        public override List<Command> getEraseARCCommands()
        {
            // These woofers have no ARC erase commands; callers receive null, not an empty list.
            return null;
        }

        public override List<Command> getArcModeEnterCommand([MarshalAs(UnmanagedType.U1)] bool measuring)
        {
            // The measuring flag is ignored. The unprefixed unit is switched first and, for a
            // pair, the F1 unit second, each with an ARCREQ? query.
            List<Command> rv = new List<Command>();

            rv.Add(new CommandHelper("ARCREQ1", "ARCREQ?", "Entering ARC mode"));

            if (pair)
            {
                rv.Add(new CommandHelper("F1ARCREQ1", "F1ARCREQ?", "Entering ARC mode (Right)"));
            }

            return rv;
        }
        public override List<Command> getArcModeExitCommand()
        {
            // Same order as entering, but with the value 0 instead of 1.
            List<Command> rv = new List<Command>();

            // DISABLING ARC
            rv.Add(new CommandHelper("ARCREQ0", "ARCREQ?", "Exiting ARC mode"));
            if (pair)
            {
                rv.Add(new CommandHelper("F1ARCREQ0", "F1ARCREQ?", "Exiting ARC mode (Right)"));
            }

            return rv;
        }
        public override List<Command> getStopArcChirpCommand()
        {

            return global::PriveRel.PriveRelSpeakerMeasInfo.getStopArcChirpCommand(pair);
        }




        public override List<Command> getArcChirpCommand(Speaker s)
        {
            return global::PriveRel.PriveRelSpeakerMeasInfo.getArcChirpCommand(pair, s);
        }



        public override CommandWithResult getRefLevelQuery()
        {
            // No reference level can be queried, so null is returned.
            return null;
        }

        public override List<Profile> getSimilarProfiles(List<Profile> p)
        {
            // Ignores the given profiles and always answers with the single Config1 profile from
            // caps.
            EqCaps caps = getCaps();
            return caps.profiles;
        }
        public override Profile getSimilarProfile(Profile p, MeasurementContext context)
        {
            // Every profile maps to Config1, the only profile in caps.
            EqCaps caps = getCaps();
            return caps.profiles[0];
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetCanAudioStreamIp()
        {
            return false;
        }


        /// <summary>
        /// XML attributes use short names: nP for the profile, F for the frequency in hertz, nS for
        /// the speaker and nC for the combination. Readers and writers must agree on these names.
        /// </summary>
        public override Profile ReadXmlProfile(XmlReader reader)
        {
            return ProcessorHelpers.ReadBasicProfile(reader, "nP");
        }

        public override void WriteXmlProfile(XmlWriter writer, Profile p)
        {
            writer.WriteAttributeString("nP", p.Name);
        }

        public override ProcessorLib.Frequency ReadXmlFrequency(XmlReader reader)
        {
            return ProcessorHelpers.ReadBasicFrequency(reader, "F");
        }

        public override void WriteXmlFrequency(XmlWriter writer, Frequency p)
        {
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


        public override MeasurementInfo ReadXmlMeasurementInfo(XmlReader reader)
        {
            // listenerPos starts at 0 and is passed by reference for the helper to fill from the
            // Pos attribute.
            uint listenerPos = 0;
            ProcessorHelpers.ReadUInt32Attribute(reader, "Pos", ref listenerPos);

            // These casts throw InvalidCastException if the helpers return anything other than the
            // basic types.
            BasicProfile profile = (BasicProfile)ReadXmlProfile(reader);
            BasicSpeaker speaker = (BasicSpeaker)ReadXmlSpeaker(reader);

            return new global::PriveRel.PriveRelSpeakerMeasInfo(pair, speaker, profile, listenerPos);
        }

        public override void WriteXmlMeasurementInfo(XmlWriter writer, MeasurementInfo p)
        {
            global::PriveRel.PriveRelSpeakerMeasInfo measInfo = (global::PriveRel.PriveRelSpeakerMeasInfo)p;

            // Desc is for people and counts from 1, so stored position 0 reads "Position #1 ...".
            // Pos keeps the 0-based value that ReadXmlMeasurementInfo reads back.
            uint position = measInfo.getListenerPosition() + 1;
            writer.WriteAttributeString("Desc", "Position #" + position.ToString() + " " + measInfo.getProfile().ToString() + " " + measInfo.getSpeaker().ToString());

            writer.WriteAttributeString("Pos", XmlConvert.ToString(measInfo.getListenerPosition()));

            WriteXmlProfile(writer, measInfo.getProfile());
            WriteXmlSpeaker(writer, measInfo.getSpeaker());
        }


        public override MeasurementContext ReadXmlMeasurementContext(XmlReader reader)
        {
            int depth = reader.Depth;
            
            global::PriveRel.PriveRelMeasurementContext rv = new global::PriveRel.PriveRelMeasurementContext();

            // The context stores no data, so only its element is consumed. For <X></X>, the reader
            // then stands on an end tag at the recorded depth, which is read too. For <X/>,
            // ReadStartElement already passes it, and a parent end tag one level up is left alone.
            reader.ReadStartElement();

            // consume trailing empty tag
            if (reader.NodeType == XmlNodeType.EndElement && depth <= reader.Depth)
            {
                reader.ReadEndElement();
            }

            return rv;
        }

        public override void WriteXmlMeasurementContext(XmlWriter writer, MeasurementContext eq)
        {
            // Nothing is written; the cast only checks the type and throws InvalidCastException
            // for any other context.
            _ = (global::PriveRel.PriveRelMeasurementContext)eq;
        }
    }




    // "CFS208"
    internal sealed class CFS208 : PriveRel
    {
        /// <summary>
        /// base(false) makes this a single unit, and singleton is its only instance. CFS208X2
        /// shares its package name and product code but passes true.
        /// </summary>
        private CFS208()
                : base(false)
        {
        }

        public static readonly CFS208 singleton = new CFS208();

        public override string Name
        {
            get
            {
                return "CFS208";
            }
        }
        public override string Model
        {
            get
            {
                return "CFS208";
            }
        }



        public override string PackageName
        {
            get
            {
                return "CFS208";
            }
        }

        /// <summary>
        /// ProductCode and PackageVersion reach the firmware reprogrammer through
        /// GetFirmwareReprogrammer.
        /// </summary>
        public override uint ProductCode
        {
            get
            {
                return 1;
            }
        }

        public override uint PackageVersion
        {
            get
            {
                return 2;
            }
        }
    }




    // "CFS208X2"
    internal sealed class CFS208X2 : PriveRel
    {
        /// <summary>
        /// Pair variant: Name and Model differ from CFS208 only by the x2 suffix, while
        /// PackageName, ProductCode and PackageVersion are the same.
        /// </summary>
        private CFS208X2()
                : base(true)
        {
        }

        public static readonly CFS208X2 singleton = new CFS208X2();

        public override string Name
        {
            get
            {
                return "CFS208x2";
            }
        }
        public override string Model
        {
            get
            {
                return "CFS208x2";
            }
        }


        public override string PackageName
        {
            get
            {
                return "CFS208";
            }
        }

        public override uint ProductCode
        {
            get
            {
                return 1;
            }
        }

        public override uint PackageVersion
        {
            get
            {
                return 2;
            }
        }
    }




    // "CFS209"
    internal sealed class CFS209 : PriveRel
    {
        /// <summary>
        /// Single-unit model; like every subclass, it overrides only identity values, and the
        /// private constructor keeps singleton as its only instance.
        /// </summary>
        private CFS209()
                : base(false)
        {
        }

        public static readonly CFS209 singleton = new CFS209();

        public override string Name
        {
            get
            {
                return "CFS209";
            }
        }
        public override string Model
        {
            get
            {
                return "CFS209";
            }
        }



        public override string PackageName
        {
            get
            {
                return "CFS209";
            }
        }

        public override uint ProductCode
        {
            get
            {
                return 2;
            }
        }

        public override uint PackageVersion
        {
            get
            {
                return 2;
            }
        }
    }




    // "CFS209X2"
    internal sealed class CFS209X2 : PriveRel
    {
        /// <summary>
        /// Pair variant of CFS209, with the same package name, product code and package version.
        /// </summary>
        private CFS209X2()
                : base(true)
        {
        }

        public static readonly CFS209X2 singleton = new CFS209X2();

        public override string Name
        {
            get
            {
                return "CFS209x2";
            }
        }
        public override string Model
        {
            get
            {
                return "CFS209x2";
            }
        }


        public override string PackageName
        {
            get
            {
                return "CFS209";
            }
        }

        public override uint ProductCode
        {
            get
            {
                return 2;
            }
        }

        public override uint PackageVersion
        {
            get
            {
                return 2;
            }
        }
    }




    // "CFS155"
    internal sealed class CFS155 : PriveRel
    {
        /// <summary>
        /// Single unit with base(false); CFS155X2 is its pair counterpart.
        /// </summary>
        private CFS155()
                : base(false)
        {
        }

        public static readonly CFS155 singleton = new CFS155();

        public override string Name
        {
            get
            {
                return "CFS155";
            }
        }
        public override string Model
        {
            get
            {
                return "CFS155";
            }
        }


        public override string PackageName
        {
            get
            {
                return "CFS155";
            }
        }

        public override uint ProductCode
        {
            get
            {
                return 3;
            }
        }

        public override uint PackageVersion
        {
            get
            {
                return 2;
            }
        }
    }




    // "CFS155X2"
    internal sealed class CFS155X2 : PriveRel
    {
        /// <summary>
        /// Pair variant of CFS155, with the same package name and product code.
        /// </summary>
        private CFS155X2()
                : base(true)
        {
        }

        public static readonly CFS155X2 singleton = new CFS155X2();

        public override string Name
        {
            get
            {
                return "CFS155x2";
            }
        }
        public override string Model
        {
            get
            {
                return "CFS155x2";
            }
        }


        public override string PackageName
        {
            get
            {
                return "CFS155";
            }
        }

        public override uint ProductCode
        {
            get
            {
                return 3;
            }
        }

        public override uint PackageVersion
        {
            get
            {
                return 2;
            }
        }
    }




    // "CC172"
    internal sealed class CC172 : PriveRel
    {
        /// <summary>
        /// Single unit with base(false); CC172X2 is its pair counterpart.
        /// </summary>
        private CC172()
                : base(false)
        {
        }

        public static readonly CC172 singleton = new CC172();

        public override string Name
        {
            get
            {
                return "CC172";
            }
        }
        public override string Model
        {
            get
            {
                return "CC172";
            }
        }


        public override string PackageName
        {
            get
            {
                return "CC172";
            }
        }

        public override uint ProductCode
        {
            get
            {
                return 4;
            }
        }

        public override uint PackageVersion
        {
            get
            {
                return 2;
            }
        }
    }




    // "CC172X2"
    internal sealed class CC172X2 : PriveRel
    {
        /// <summary>
        /// Pair variant of CC172, with the same package name and product code.
        /// </summary>
        private CC172X2()
                : base(true)
        {
        }

        public static readonly CC172X2 singleton = new CC172X2();

        public override string Name
        {
            get
            {
                return "CC172x2";
            }
        }
        public override string Model
        {
            get
            {
                return "CC172x2";
            }
        }


        public override string PackageName
        {
            get
            {
                return "CC172";
            }
        }

        public override uint ProductCode
        {
            get
            {
                return 4;
            }
        }

        public override uint PackageVersion
        {
            get
            {
                return 2;
            }
        }
    }




    internal class PriveRelStaticHelper
    {
        /// <summary>
        /// One shared instance built with null set and get strings and no description.
        /// </summary>
        public static CommandHelper NullCmd = new CommandHelper(null, null, null);
    }
}
