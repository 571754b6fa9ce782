/*
 * Checks the command lists that ProcessorLib models build for measuring, chirping, uploading EQ
 * and updating firmware, by comparing their setter and getter strings. The upload and update tests
 * parse the block commands back into parts: a five-character prefix, eight hex digits of address,
 * four hex digits of length, the data in hex and an eight-digit CRC32. Hex and Crc recompute the
 * data and the CRC from those parts. The target-customisation tests drive the model either with a
 * detector or with a click fired from a timer, then read back the TargetCustomizationInfo it
 * produced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ProcessorLib;
using Xunit;
using static Tests.TestKit;

namespace Tests
{
    /// <summary>The UniFi and PriveRel models and their firmware updates.</summary>
    [Collection("WinForms")]
    public class UniFiPriveRelTests
    {
        /// <summary>
        /// Computes a CRC32 with the library's own tables: start from initialValue, fold in each
        /// byte with calcNext, then apply finish. The tests compare this against the CRCs the model
        /// writes.
        /// </summary>
        static uint Crc(IEnumerable<byte> bytes)
        {
            uint crc = CRC32Tables.initialValue;
            foreach (byte b in bytes)
                crc = CRC32Tables.calcNext(b, crc);
            return CRC32Tables.finish(crc);
        }

        /// <summary>
        /// Converts a hex string into bytes, two digits per byte. The integer division drops an odd
        /// final digit.
        /// </summary>
        static byte[] Hex(string s)
        {
            return Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(2 * i, 2), 16)).ToArray();
        }

        /// <summary>
        /// First asserts that both arrays have the same length, then that each string begins with
        /// the prefix at the same index.
        /// </summary>
        static void StartWith(string[] s, params string[] prefixes)
        {
            Assert.Equal(prefixes.Length, s.Length);
            for (int i = 0; i < s.Length; i++)
                Assert.StartsWith(prefixes[i], s[i]);
        }

        /// <summary>
        /// Builds a configuration that holds one profile's customisation, empty speaker-level and
        /// reference-level maps, and the name Room.
        /// </summary>
        static SpeakerConfiguration Config(Profile p, TargetCustomizationInfo tci)
        {
            return new SpeakerConfiguration(new Dictionary<Profile, TargetCustomizationInfo> { { p, tci } },
                new Dictionary<Profile, Dictionary<Speaker, double>>(), new Dictionary<Profile, double>(), "Room");
        }

        [Fact]
        public void PreMeasurementQueriesChooseTheMeasuredSpeakers()
        {
            Processor pw = Processor.Lookup("PW 600");
            List<Command> pre = null;
            PreMeasurementInfo info = null;
            Assert.True(pw.getPreMeasCommands(ref pre, ref info));
            Assert.Equal(new[] { "SUB?", "LSR?" }, pre.Select(c => c.getter()).ToArray());
            // Answering SUB? with the query text itself gives RETRY, while the answer SUB1 is
            // accepted.
            Assert.Equal(Command.Result.RETRY, pre[0].isRespOk("SUB?"));
            Assert.Equal(Command.Result.OK, pre[0].isRespOk("SUB1"));
            Assert.Equal(Command.Result.OK, pre[1].isRespOk("LSR2"));

            List<MeasurementInfo> list = null;
            List<Command> setup = null;
            MeasurementContext context = null;
            // Passes the pre-measurement info gathered above into the measurement setup.
            Assert.True(pw.getMeasurementInfoFromUser(null, ref list, ref setup, ref context, info));
            // Five positions, each the right front (switch at R) then the connected sub.
            Assert.Equal(10, list.Count);
            // The first two measurements start with chirp commands 2 and then 3, for the front and
            // the sub at position 0.
            Assert.Equal(new[] { "ARCCRP2", "ARCCRP3" }, list.Take(2).Select(m => m.getStart()[0].setter()).ToArray());
            // Lists positions 0 to 4, each twice, once for each speaker measured there.
            Assert.Equal(new uint[] { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4 }, list.Select(m => m.getListenerPosition()).ToArray());
            Assert.NotNull(context);

            // The woofer asks nothing and measures itself.
            Processor uh4f = Processor.Lookup("UH4f");
            // The woofer returns false, so null is passed as the pre-measurement info in the next
            // call.
            Assert.False(uh4f.getPreMeasCommands(ref pre, ref info));
            Assert.True(uh4f.getMeasurementInfoFromUser(null, ref list, ref setup, ref context, null));
            Assert.Equal(5, list.Count);
            // Expects five measurements, one per position, all chirping with ARCCRP1.
            Assert.All(list, m => Assert.Equal("ARCCRP1", m.getStart()[0].setter()));
        }

        [Fact]
        public void ChirpCommandsAddressBothUnitsOfAPair()
        {
            Processor pair = Processor.Lookup("CFS208x2");
            // Chirping speakers[1] goes only to the unit addressed with F1. Stop and ARC-mode
            // entry go to both units, with the F1 unit second.
            Assert.Equal(new[] { "F1ARCCRP1" }, Setters(pair.getArcChirpCommand(pair.getCaps().speakers[1])));
            Assert.Equal(new[] { "ARCCRP0", "F1ARCCRP0" }, Setters(pair.getStopArcChirpCommand()));
            Assert.Equal(new[] { "ARCREQ1", "F1ARCREQ1" }, Setters(pair.getArcModeEnterCommand(true)));

            Processor amp = Processor.Lookup("NWA221");
            Assert.Equal(new[] { "CTRL1", "Z1POW1", "ARCEN0" }, Setters(amp.getArcModeEnterCommand(true)));
            Assert.Equal(new[] { "ARCCRP1" }, Setters(amp.getArcChirpCommand(amp.getCaps().speakers[0])));
        }

        /// <summary>
        /// A local detector that hides the Tests.Detector of TestKit inside this class. It supplies
        /// no curve data, and when asked to detect it records the offered crossover range and sets
        /// the front crossover to entry 90 of that range.
        /// </summary>
        class Detector : AutoDetector
        {
            public List<uint> offered;
            public bool getCurveData(IWin32Window parent, Profile profile, SpeakerCombination speaker, TargetCustomizationInfo cust, double refLevel, ref List<CGraph.CurveData> data)
            {
                return false;
            }
            public bool autoDetect(IWin32Window parent, Profile profile, List<uint> validCrossoverRange, List<uint> extendedFullRangeValues, TargetCustomizationInfo dest, double refLevel)
            {
                offered = validCrossoverRange;
                // A range from 20 to 200 has 181 entries and puts 110 at entry 90, which is the
                // front crossover asserted after the round trip.
                dest.set_Crossover(BasicSpeakerCombination.Fronts, validCrossoverRange[90]);
                return true;
            }
        }

        [Fact]
        public void AutoTargetCustomisationRoundTripsThroughXml()
        {
            Processor pw = Processor.Lookup("Uni-Fi AMP-EV");
            var spkrs = new Dictionary<Profile, List<SpeakerCombination>> { { BasicProfile.Config1, pw.getCaps().combinations } };
            Dictionary<Profile, TargetCustomizationInfo> cust = null;
            Detector d = new Detector();
            // Uses a reference level of 75 for the one profile. The model fills cust after the
            // detector has run.
            pw.getAutoTargetCustomizationInfo(null, spkrs, d, ref cust, new Dictionary<Profile, double> { { BasicProfile.Config1, 75.0 } });
            Assert.Equal(181, d.offered.Count);
            TargetCustomizationInfo tci = cust[BasicProfile.Config1];

            // Writes the customisation as XML inside a Target element and reads it back with the
            // same model, so every assertion after this checks what survives the round trip.
            TargetCustomizationInfo back = ReadTargetCust(pw, WriteTargetCust(pw, tci));
            Assert.Equal("Profile1", back.Name);
            Assert.Equal(4.0, back.RoomGain);
            Assert.Equal(110u, back.get_Crossover(BasicSpeakerCombination.Fronts));
            Assert.Equal(80u, back.get_Crossover(BasicSpeakerCombination.Subwoofer));
            Assert.Equal(SubInfo.ORDER.O_2ND, back.get_SubInfo(BasicSpeakerCombination.Subwoofer).Order);
        }

        [Fact]
        public void TargetCustomisationDialogOffersTheFrontCrossovers()
        {
            Processor pw = Processor.Lookup("PW 800");
            var spkrs = new Dictionary<Profile, List<SpeakerCombination>> { { BasicProfile.Config1, pw.getCaps().combinations } };
            Dictionary<Profile, TargetCustomizationInfo> cust = null;
            int items = 0;
            // Registered before the call below, which shows the dialog and does not return until
            // it closes. The timer polls every 50 ms, finds the dialog and clicks OK.
            WhenDialogShows("EvsaVioTargetCustomization", f =>
            {
                ComboBox fronts = (ComboBox)Find(f, "crossover1");
                items = fronts.Items.Count;
                // Index 80 of a list that starts at 20 Hz is 100 Hz.
                fronts.SelectedIndex = 100 - 20;
                ((Button)Find(f, "okBtn")).PerformClick();
            });
            Assert.True(pw.getTargetCustomizationInfoFromUser(null, spkrs, null, ref cust, null, null, null));
            // 20 to 200 Hz; the default 80 Hz became 100 Hz.
            Assert.Equal(181, items);
            Assert.Equal(100u, cust[BasicProfile.Config1].get_Crossover(BasicSpeakerCombination.Fronts));
        }

        [Fact]
        public void UploadWritesTheFlashImage()
        {
            Processor pw = Processor.Lookup("PW 600");
            EqCaps caps = pw.getCaps();
            Profile p = caps.profiles[0];
            Eq eq = new Eq();
            // Only this one channel gets an EQ; the other channels of the image come from the
            // model's defaults.
            eq[p, BasicSpeaker.FrontLeft, BasicFrequency.Fs48000] = new ChanEq(10);
            // A muted channel: its first biquad passes nothing, every word zero (after the three
            // speakers at 44.1 kHz).
            eq[p, BasicSpeaker.FrontLeft, BasicFrequency.Fs48000].gain = 0;
            List<Command> cmds;
            // Calls getUploadCommands while holding FentetiaProc.Lock, as Expected in UploadTests
            // also does.
            lock (CProcessorLib.FentetiaProc.Lock)
            {
                cmds = pw.getUploadCommands(eq, Config(p, new TargetCustomizationInfo()), null);
            }
            string[] s = Setters(cmds);
            // Erase, 12-byte header at 0, 1632 bytes in 13 blocks from 12, startup record.
            Assert.Equal(16, s.Length);
            Assert.Equal("PRGS11", s[0]);
            // Reads as PRGB1, then address 00000000, then length 000C, which is the 12-byte header
            // at address 0.
            Assert.StartsWith("PRGB100000000000C", s[1]);
            // The first data block starts at address 0x0C = 12 and is 0x80 = 128 bytes long.
            // Twelve such blocks fill 1536 bytes.
            Assert.StartsWith("PRGB10000000C0080", s[2]);
            // The last block starts at 0x60C = 1548 = 12 + 1536 and holds 0x60 = 96 bytes, which
            // makes 1632 data bytes in all.
            Assert.StartsWith("PRGB10000060C0060", s[14]);
            List<byte> data = new List<byte>();
            for (int i = 2; i < 15; i++)
            {
                // The data sits between the 17-character prefix and the 8-digit CRC, hence the
                // length minus 25. Each block's CRC covers only that block's bytes.
                byte[] line = Hex(s[i].Substring(17, s[i].Length - 25));
                Assert.Equal(Crc(line), Convert.ToUInt32(s[i].Substring(s[i].Length - 8), 16));
                data.AddRange(line);
            }
            uint crc = Crc(data);
            // Offset 3 × 10 × 24 = 720 in the joined data, past the three 44.1 kHz speakers, must
            // hold the muted block's 24 zero bytes.
            Assert.Equal(new byte[24], data.Skip(3 * 10 * 24).Take(24).ToArray());
            // The final record carries the total of 1644 = 12 header bytes + 1632 data bytes, and
            // the CRC of the data blocks alone.
            Assert.Equal(FormatHelper.Format("PRGF11{0:X8}{1:X8}", 1644, crc), s[15]);
            byte[] header = Hex(s[1].Substring(17, 24));
            // The header holds three words read with BitConverter at offsets 0, 4 and 8: that CRC,
            // 1644 and 2.
            Assert.Equal(new uint[] { crc, 1644, 2 }, new[] { 0, 4, 8 }.Select(i => BitConverter.ToUInt32(header, i)).ToArray());
        }

        [Fact]
        public void PairUploadEndsWithBothStartupRecords()
        {
            Processor pair = Processor.Lookup("CC172x2");
            Profile p = pair.getCaps().profiles[0];
            string[] s = Setters(pair.getUploadCommands(new Eq(), Config(p, new TargetCustomizationInfo()), null));
            // Each unit: erase, header, 200 bytes in two blocks, startup; the right unit first.
            StartWith(s, "F1PRGS11", "F1PRGB1", "F1PRGB1", "F1PRGB1", "PRGS11", "PRGB1", "PRGB1", "PRGB1", "F1PRGF11", "PRGF11");
            Assert.StartsWith("PRGF11000000D0", s[9]);
        }

        /// <summary>
        /// Writes the bytes to a temporary file and passes the model a reader plus the file name.
        /// The using disposes the reader before the finally block deletes the file.
        /// </summary>
        static List<Command> Update(ProcessorFirmware fw, byte[] bytes)
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, bytes);
                using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
                    return fw.getUpdateCommands(r, file);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void FirmwareUpdateSendsTheFileAndChecksTheVersion()
        {
            // Builds 300 bytes of i * 7 truncated to a byte, a varied pattern, so a misplaced or
            // reordered byte fails the comparison.
            byte[] bytes = Enumerable.Range(0, 300).Select(i => (byte)(i * 7)).ToArray();
            ProcessorFirmware fw = Processor.Lookup("PW AMP").GetFirmwareReprogrammer();
            string[] s = Setters(Update(fw, bytes));
            // Power-off and erase must come before any block.
            Assert.Equal(new[] { "Z1POW0", "PRGS01" }, s.Take(2).ToArray());
            Assert.Equal(6, s.Length);
            List<byte> sent = new List<byte>();
            uint address = 0;
            // The three block lines must be contiguous: each starts at the address where the
            // previous one ended, and together they must equal the file.
            foreach (string line in s.Skip(2).Take(3))
            {
                Assert.StartsWith(FormatHelper.Format("PRGB0{0:X8}", address), line);
                byte[] data = Hex(line.Substring(17, line.Length - 25));
                // Characters 13 to 16 give the block length in hex, after PRGB0 and the
                // eight-digit address.
                Assert.Equal(Convert.ToInt32(line.Substring(13, 4), 16), data.Length);
                Assert.Equal(Crc(data), Convert.ToUInt32(line.Substring(line.Length - 8), 16));
                sent.AddRange(data);
                address += (uint)data.Length;
            }
            Assert.Equal(bytes, sent.ToArray());
            // The final record gives the whole file's length, 300, and the CRC over all of its
            // bytes.
            Assert.Equal(FormatHelper.Format("PRGF01{0:X8}{1:X8}", 300, Crc(bytes)), s[5]);

            List<CommandWithResult> version = fw.getFwVersion();
            Assert.Equal("IDS?", version[0].getter());
            // An IDS answer is accepted, and the text after IDS is kept as the result.
            Assert.Equal(Command.Result.OK, version[0].isRespOk("IDS1.4.7"));
            Assert.Equal("1.4.7", version[0].result());
        }

        [Fact]
        public void PairFirmwareUpdateProgramsTheRightUnitFirstAndComparesVersions()
        {
            ProcessorFirmware fw = Processor.Lookup("CFS209x2").GetFirmwareReprogrammer();
            // Ten bytes give one block per unit, and the F1 unit is programmed first.
            string[] s = Setters(Update(fw, new byte[10]));
            // No power commands; the two startup records go last.
            StartWith(s, "F1PRGS01", "F1PRGB0", "PRGS01", "PRGB0", "F1PRGF01", "PRGF01");

            List<CommandWithResult> version = fw.getFwVersion();
            Assert.Equal(new[] { "F1IDS?", "IDS?" }, version.Select(c => c.getter()).ToArray());
            // The F1 unit's answer is given first, and its version is the one the second answer is
            // compared against.
            version[0].isRespOk("F1IDS1.0.2");
            version[1].isRespOk("IDS1.0.3");
            // Version 1.0.3 differs from 1.0.2, so there is no result yet; a second answer of
            // 1.0.2 then yields 1.0.2.
            Assert.Null(version[1].result());
            version[1].isRespOk("IDS1.0.2");
            Assert.Equal("1.0.2", version[1].result());
        }
    }
}
