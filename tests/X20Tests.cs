/*
 * Checks the X20 processors, soundbars and STR models, each found with Processor.Lookup by name.
 * Command lists are compared by their setter and getter strings. Measurement lists are built from
 * MrxX20MeasInfo, either directly or after the measurement prompt edits it. The target prompt is
 * driven either through WhenDialogShows, which runs code once the named dialog is up, or by
 * building it directly. Upload streams are checked by recomputing every block checksum and CRC
 * from the data they carry, and an STR document is saved and opened through the program to confirm
 * that its measurements, context and EQ survive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using CGraph;
using ProcessorLib;
using Xunit;
using static Tests.TestKit;

namespace Tests
{
    /// <summary>The X20 processors, soundbars and STR models, and their dialogs.</summary>
    [Collection("WinForms")]
    public class X20Tests
    {
        [Fact]
        public void ArcModeIsEnteredAndLeft()
        {
            Processor mrx = Processor.Lookup("MRX 1120");
            List<Command> enter = mrx.getArcModeEnterCommand(true);
            // Power is queried twice, then mute and ARC request are queried. Skip(2) on the
            // setters below passes over the two power queries.
            Assert.Equal(new[] { "Z1POW?", "Z1POW?", "Z1MUT?", "ARCREQ?" }, enter.Select(c => c.getter()).ToArray());
            Assert.Equal(new[] { "Z1MUT1", "ARCREQ1" }, Setters(enter).Skip(2).ToArray());
            Assert.Equal(new[] { "ARCREQ0", "Z1MUT0" }, Setters(mrx.getArcModeExitCommand()));
            Processor str = Processor.Lookup("SA141117");
            // The STR model takes control, powers zone 1 and sets ARCMEN and ARCPRC to 0. Leaving
            // needs only CTRL0.
            Assert.Equal(new[] { "CTRL1", "Z1POW1", "ARCMEN0", "ARCPRC0" }, Setters(str.getArcModeEnterCommand(true)));
            Assert.Equal(new[] { "CTRL0" }, Setters(str.getArcModeExitCommand()));
        }

        [Fact]
        public void ChirpStartsAndStopsForASpeaker()
        {
            Processor mrx = Processor.Lookup("MRX 720");
            // An X20 chirp is a single command per speaker, with no mute around it as on the MRX
            // 710. Stopping sends the code 0000, and the SP141117 uses the same form.
            Assert.Equal(new[] { "ARCCRP0010" }, Setters(mrx.getArcChirpCommand(BasicSpeaker.SurroundRight)));
            Assert.Equal(new[] { "ARCCRP0000" }, Setters(mrx.getStopArcChirpCommand()));
            Assert.Equal(new[] { "ARCCRP0004" }, Setters(Processor.Lookup("SP141117").getArcChirpCommand(BasicSpeaker.Subwoofer1)));
        }

        [Fact]
        public void MeasurementListFollowsTheMeasInfo()
        {
            Processor mrx = Processor.Lookup("MRX 1120");
            MrxX20MeasInfo info = new MrxX20MeasInfo(X20ModelType.MRX1120, mrx.getCaps().profiles);
            // Config1 drops the second heights, leaving 10 speakers at the default 5 positions.
            info.get_PF(BasicProfile.Config1).heights2 = false;
            // A null entry means Config2 is not the same as another profile, so it gets its own
            // measurements.
            info[BasicProfile.Config2] = null;
            info.get_PF(BasicProfile.Config2).surrounds = false;
            info.get_PF(BasicProfile.Config2).numberOfPositions = 6;
            List<Command> setup = null;
            // setup goes in as null and comes back filled.
            List<MeasurementInfo> list = MrxX20SpeakerMeasInfo.FromMrxX20MeasInfo(info, ref setup, mrx);
            // Config1: 5 positions of 10 speakers; Config2 measures itself without surrounds or
            // backs: 6 positions of 8; Config3 and 4 are the same as Config1.
            Assert.Equal(5 * 10 + 6 * 8, list.Count);
            Assert.Equal(new[] { "Front Left", "Center", "Front Right", "Surround Right", "Back Right", "Back Left", "Surround Left", "Subwoofer", "Height 1 Left", "Height 1 Right" },
                list.Take(10).Select(m => m.getSpeaker().Name).ToArray());
            // Config1's 50 measurements come first, so entry 50 opens Config2.
            Assert.Equal(BasicProfile.Config2, list[50].getProfile());
            // Positions count from zero, so Config2's sixth position is 5.
            Assert.Equal(5u, list.Last().getListenerPosition());
            // Entry 7 is the sub in the order above, and its start commands are the sub's chirp.
            Assert.Equal(Setters(mrx.getArcChirpCommand(BasicSpeaker.Subwoofer)), Setters(list[7].getStart()));
            Assert.Equal(new[] { "ARCBAS0", "ARCH2A0", "ARCH1S0", "ARCH2S3" }, Setters(setup));
        }

        [Fact]
        public void MeasurementPromptEditsTheMeasInfo()
        {
            Processor avm = Processor.Lookup("AVM 60");
            MrxX20MeasInfo info = new MrxX20MeasInfo(X20ModelType.AVM60, avm.getCaps().profiles);
            using (MrxX20MeasurementPrompt f = new MrxX20MeasurementPrompt(info))
            {
                // Shown without blocking, so the test sets controls directly and needs no timer.
                f.Show();
                ((ComboBox)Find(f, "sameAs3")).SelectedIndex = 0;
                ((NumericUpDown)Find(f, "positions3")).Value = 7;
                ((Button)Find(f, "okBtn")).PerformClick();
                // okBtn sets DialogResult to OK. The dialog's choices land in info, which the
                // lines below read.
                Assert.Equal(DialogResult.OK, f.DialogResult);
            }
            List<Command> setup = null;
            List<MeasurementInfo> list = MrxX20SpeakerMeasInfo.FromMrxX20MeasInfo(info, ref setup, avm);
            // Backs, both heights and the sub: 12 speakers, 5 positions in Config1, 7 in Config4.
            Assert.Equal(12 * 5 + 12 * 7, list.Count);
            // Choosing entry 0 of sameAs3 left Config4 with its own measurements (null), while
            // Config2 stays the same as Config1.
            Assert.Null(info[BasicProfile.Config4]);
            Assert.Equal(BasicProfile.Config1, info[BasicProfile.Config2]);
            // The AVM 60's setup holds only the two height settings.
            Assert.Equal(new[] { "ARCH1S0", "ARCH2S3" }, Setters(setup));
            // Only the MRX 720's back amp can go to height 1: a saved MRX 1120 context could not be read.
            using (MrxX20MeasurementPrompt f = new MrxX20MeasurementPrompt(new MrxX20MeasInfo(X20ModelType.MRX1120, Processor.Lookup("MRX 1120").getCaps().profiles)))
                Assert.Equal(new[] { "Main Back", "Zone 2" }, ((ComboBox)f.Controls[0].Controls[1]).Items.Cast<object>().Select(i => i.ToString()).ToArray());
        }

        static Dictionary<Profile, List<SpeakerCombination>> SpeakerLists(Processor proc)
        {
            EqCaps caps = proc.getCaps();
            // Each profile gets its own new list of all combinations, so one profile's list can
            // change without touching the others.
            return caps.profiles.ToDictionary(p => p, p => caps.combinations.ToList());
        }

        [Fact]
        public void TargetDialogReturnsWhatTheUserPicked()
        {
            Processor mrx = Processor.Lookup("MRX 520");
            // Its curves field is expected to be above zero once the call returns.
            Detector detector = new Detector();
            Dictionary<Profile, TargetCustomizationInfo> custInfo = null;
            Exception error = null;
            decimal gain = 0;
            WhenDialogShows("MrxX20TargetCustomizationPrompt", f =>
            {
                // Pick chooses the 90 Hz entry by its text.
                Pick((ComboBox)Find(f, "pf1CenterCrossover"), "90 Hz");
                // An emptied room-gain box (its text box, as typing does) keeps its last value.
                NumericUpDown roomGain = (NumericUpDown)Find(f, "pf1RoomGain");
                // The value before emptying is kept to compare with the returned room gain.
                gain = roomGain.Value;
                // A NumericUpDown edits through an inner TextBox, and emptying it is what a user
                // clearing the box does.
                roomGain.Controls.OfType<TextBox>().First().Text = "";
                // Any exception from validation is stored and asserted null after the dialog
                // closes, instead of being thrown inside the dialog callback.
                try { f.ValidateChildren(); } catch (Exception ex) { error = ex; }
                ((Button)Find(f, "okBtn")).PerformClick();
            });
            // Only Config1 is given a room level, 75.
            Assert.True(mrx.getTargetCustomizationInfoFromUser(null, SpeakerLists(mrx), detector, ref custInfo,
                new Dictionary<Profile, double> { { BasicProfile.Config1, 75.0 } }, null, null));
            // All four profiles get a customization, though only Config1 was edited.
            Assert.Equal(4, custInfo.Count);
            Assert.Equal(90u, custInfo[BasicProfile.Config1].get_Crossover(BasicSpeakerCombination.Center));
            // Config2 keeps the MRX 520's default center crossover of 120 Hz.
            Assert.Equal(120u, custInfo[BasicProfile.Config2].get_Crossover(BasicSpeakerCombination.Center));
            Assert.Null(error);
            // The cleared box falls back to its last value rather than to zero.
            Assert.Equal((double)gain, custInfo[BasicProfile.Config1].RoomGain);
            Assert.Equal(20u, custInfo[BasicProfile.Config1].get_SubInfo(BasicSpeakerCombination.Subwoofer).HpFreq);
            Assert.True(detector.curves > 0);
        }

        [Fact]
        public void AutoTargetsGiveEveryProfileTheDefaultsOfAReceiver()
        {
            // Without a sub only the fronts of a receiver are full range, in every profile.
            Processor mrx = Processor.Lookup("MRX 1120");
            Dictionary<Profile, List<SpeakerCombination>> spkrs = SpeakerLists(mrx);
            // Subs are removed from each profile's own list, which SpeakerLists keeps separate.
            foreach (List<SpeakerCombination> l in spkrs.Values)
                l.RemoveAll(c => c.IsSub);
            Dictionary<Profile, TargetCustomizationInfo> custInfo = null;
            // No dialog is shown; the automatic variant fills custInfo directly.
            mrx.getAutoTargetCustomizationInfo(null, spkrs, new Detector(), ref custInfo, spkrs.Keys.ToDictionary(p => p, p => 75.0));
            Assert.Equal(4, custInfo.Count);
            Assert.All(custInfo.Values, t => Assert.False(t.get_IsFullRange(BasicSpeakerCombination.Center)));
            Assert.All(custInfo.Values, t => Assert.True(t.get_IsFullRange(BasicSpeakerCombination.Fronts)));
        }

        [Fact]
        public void SoundbarTargetDialogOpensWithItsOnlyCrossover()
        {
            // The sub makes the speakers bass-managed, so they use the soundbar's one crossover.
            Processor bar = Processor.Lookup("Cadence");
            // Built directly rather than through a processor call, and opening it is enough to
            // select the crossover.
            using (MrxX20TargetCustomizationPrompt f = new MrxX20TargetCustomizationPrompt(X20ModelType.MRX520, true, SpeakerLists(bar), new Detector(), null, null, null, null))
            {
                Assert.Equal("120 Hz", ((ComboBox)Find(f, "pf1CenterCrossover")).SelectedItem.ToString());
                // GetCustInfo reads the dialog's current settings without any button being
                // clicked.
                TargetCustomizationInfo tci = f.GetCustInfo()[BasicProfile.Config1];
                Assert.Equal(120u, tci.get_Crossover(BasicSpeakerCombination.Center));
                Assert.False(tci.get_IsFullRange(BasicSpeakerCombination.Center));
            }
        }

        [Fact]
        public void MeasurementContextAndTargetRoundTripThroughXml()
        {
            Processor mrx = Processor.Lookup("MRX 1120");
            MrxX20MeasurementContext ctx = new MrxX20MeasurementContext();
            ctx.BackAmpSelection = X20BackAmpSelection.Zone2;
            ctx.Height2AmpSelection = X20Height2AmpSelection.Height2;
            ctx.Height1Selection = X20Height1Selection.FrontDolby;
            ctx.Height2Selection = X20Height2Selection.BackDolby;
            // Every profile is first unmapped; the loop then maps only Config3.
            foreach (Profile p in mrx.getCaps().profiles)
                ctx[p] = null;
            TargetCustomizationInfo tci = MrxX20Helper.MakeDefaultCustomizationInfo(mrx.getCaps().combinations, "Den", false);
            tci.set_Crossover(BasicSpeakerCombination.Center, 90);
            // A context with no profile mapped is an empty element; the target after it still reads.
            foreach (Profile sameAs in new[] { BasicProfile.Config1, null })
            {
                // The first pass maps Config3 to Config1. The second leaves it null, so no profile
                // is mapped at all.
                ctx[BasicProfile.Config3] = sameAs;
                StringBuilder sb = new StringBuilder();
                // Both parts go inside one Doc element, so the context read must consume exactly
                // its own element for the target read to start in the right place.
                using (XmlWriter w = XmlWriter.Create(sb))
                {
                    w.WriteStartElement("Doc");
                    w.WriteStartElement("Context");
                    mrx.WriteXmlMeasurementContext(w, ctx);
                    w.WriteEndElement();
                    w.WriteStartElement("Target");
                    mrx.WriteXmlTargetCust(w, tci);
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
                using (XmlReader r = XmlReader.Create(new StringReader(sb.ToString())))
                {
                    // MoveToContent skips the XML declaration before the Doc start tag is read.
                    r.MoveToContent();
                    r.ReadStartElement("Doc");
                    // The reader now sits at the Context element, and the context reader takes it
                    // from there.
                    MrxX20MeasurementContext back = (MrxX20MeasurementContext)mrx.ReadXmlMeasurementContext(r);
                    Assert.Equal(X20BackAmpSelection.Zone2, back.BackAmpSelection);
                    Assert.Equal(X20Height1Selection.FrontDolby, back.Height1Selection);
                    Assert.Equal(X20Height2Selection.BackDolby, back.Height2Selection);
                    Assert.Equal(sameAs, back[BasicProfile.Config3]);
                    Assert.Null(back[BasicProfile.Config2]);
                    TargetCustomizationInfo t = mrx.ReadXmlTargetCust(r);
                    Assert.Equal("Den", t.Name);
                    Assert.Equal(90u, t.get_Crossover(BasicSpeakerCombination.Center));
                    // The second-order sub filter was never set here, so it comes from the
                    // defaults and shows that the sub info survived the round trip.
                    Assert.Equal(SubInfo.ORDER.O_2ND, t.get_SubInfo(BasicSpeakerCombination.Subwoofer).Order);
                }
            }
        }

        /// <summary>
        /// Builds a configuration with default customizations named Room plus each profile's name,
        /// no speaker levels, no room gains and the room name Den.
        /// </summary>
        static SpeakerConfiguration Config(Processor proc)
        {
            Dictionary<Profile, TargetCustomizationInfo> tc = new Dictionary<Profile, TargetCustomizationInfo>();
            foreach (Profile p in proc.getCaps().profiles)
                tc[p] = MrxX20Helper.MakeDefaultCustomizationInfo(proc.getCaps().combinations, "Room" + p.Name, false);
            return new SpeakerConfiguration(tc, new Dictionary<Profile, Dictionary<Speaker, double>>(), new Dictionary<Profile, double>(), "Den");
        }

        /// <summary>
        /// Each block's checksum, worked out again from the words its ARCBLK segments carry, is the
        /// one the block check and the later flash check expect; every block is then written.
        /// </summary>
        static void AssertBlocks(List<Command> cmds, int blocks)
        {
            // Every upload begins with ARCVAL0.
            Assert.Equal("ARCVAL0", cmds[0].setter());
            List<string> words = new List<string>();
            int block = 0;
            foreach (Command c in cmds)
            {
                string s = c.setter();
                // ARCBLK payloads start at character 10 and are split into 8-hex-digit words,
                // which are collected until the block's check query.
                if (s != null && s.StartsWith("ARCBLK"))
                    for (int i = 10; i < s.Length; i += 8)
                        words.Add(s.Substring(i, 8));
                // The ARCBCK query ends a block, and the words gathered since the previous one are
                // its data.
                if (c.getter() == "ARCBCK?")
                {
                    // A block is 1024 words: 32 ARCBLK setters of 32 words each.
                    Assert.Equal(32 * 32, words.Count);
                    // The checksum is started, updated with each word parsed as hexadecimal, then
                    // finished.
                    uint sum = Module1.StartChecksum();
                    foreach (string w in words)
                        sum = Module1.UpdateChecksumWord(Convert.ToUInt32(w, 16), sum);
                    sum = Module1.FinishChecksum(sum);
                    // The block check must accept a reply carrying that checksum as 8 hex digits.
                    Assert.Equal(Command.Result.OK, c.isRespOk("ARCBCK" + sum.ToString("X8")));
                    // Somewhere in the list, a flash check for this block number (as 8 hex digits)
                    // must accept the same checksum.
                    Assert.Contains(cmds, v => v.getter() == "ARCFCK" + block.ToString("X8") + "?" && v.isRespOk("ARCFCK" + block.ToString("X8") + sum.ToString("X8")) == Command.Result.OK);
                    words.Clear();
                    block++;
                }
            }
            Assert.Equal(blocks, block);
            // Each block has exactly one ARCBWR write.
            Assert.Equal(blocks, cmds.Count(c => c.setter() != null && c.setter().StartsWith("ARCBWR")));
            // The last two setters are ARCENS991 and ARCVAL1.
            Assert.Equal(new[] { "ARCENS991", "ARCVAL1" }, Setters(cmds).Skip(cmds.Count - 2).ToArray());
        }

        [Fact]
        public void Mrx520UploadSendsBlocksSettingsAndEnd()
        {
            Processor mrx = Processor.Lookup("MRX 520");
            Eq eq = new Eq();
            // One 8-biquad channel EQ for Config1's front left at 48 kHz; the rest stay empty.
            eq[BasicProfile.Config1, BasicSpeaker.FrontLeft, BasicFrequency.Fs48000] = new ChanEq(8);
            MrxX20MeasurementContext context = new MrxX20MeasurementContext();
            // All amp and height choices are NA.
            context.BackAmpSelection = X20BackAmpSelection.NA;
            context.Height2AmpSelection = X20Height2AmpSelection.NA;
            context.Height1Selection = X20Height1Selection.NA;
            context.Height2Selection = X20Height2Selection.NA;
            List<Command> cmds = mrx.getUploadCommands(eq, Config(mrx), context);
            // 9 rates x 8 speakers x 8 biquads x 5 words and their headers: 3 blocks per profile.
            AssertBlocks(cmds, 12);
            string[] s = Setters(cmds);
            Assert.Contains("ARCPNM0RoomProf", s);
            Assert.Contains("ARCXOS01120", s);
            Assert.Contains("ARCSLS000", s);
            // Just before the end come the timing setter and the room name: ARCTIM, ARCNAMDen,
            // then ARCENS991 and ARCVAL1.
            Assert.Equal("ARCNAMDen", s[s.Length - 3]);
            Assert.StartsWith("ARCTIM", s[s.Length - 4]);
        }

        [Fact]
        public void SoundbarUploadSendsOnlyBlocksAndEnd()
        {
            Processor bar = Processor.Lookup("Verse");
            Eq eq = new Eq();
            eq[BasicProfile.Config1, BasicSpeaker.Center, BasicFrequency.Fs44100] = new ChanEq(8);
            // A soundbar upload is given no measurement context.
            List<Command> cmds = bar.getUploadCommands(eq, Config(bar), null);
            // 2 rates x 6 speakers x 8 biquads x 5 words fit in one block.
            AssertBlocks(cmds, 1);
            // Neither a room name nor crossovers are sent.
            Assert.DoesNotContain(cmds, c => c.setter() != null && (c.setter().StartsWith("ARCNAM") || c.setter().StartsWith("ARCXOS")));
        }

        /// <summary>
        /// Fronts, a sub and a front+sub: one image of 4 profiles x 13 speakers (15 biquads, 10 for
        /// subs) x 6 words, whose blocks, startup record and header carry its CRCs and length.
        /// </summary>
        [Fact]
        public void StrUploadSendsItsImageAndNames()
        {
            Processor str = Processor.Lookup("SA141117");
            Eq eq = new Eq();
            eq[BasicProfile.Config1, BasicSpeaker.FrontLeft, BasicFrequency.Fs192000] = new ChanEq(15);
            eq[BasicProfile.Config2, BasicSpeaker.Subwoofer1, BasicFrequency.Fs192000] = new ChanEq(10);
            eq[BasicProfile.Config3, BasicSpeaker.FrontRightSub, BasicFrequency.Fs192000] = new ChanEq(15);
            string[] s = Setters(str.getUploadCommands(eq, Config(str), null));
            // PRGS11 opens the transfer.
            Assert.Equal("PRGS11", s[0]);
            List<byte> image = new List<byte>();
            // The first PRGB1 carries the header, which is checked separately below; the rest
            // carry the image.
            foreach (string b in s.Where(c => c.StartsWith("PRGB1")).Skip(1))
            {
                // Each segment's address, the 8 hex digits after PRGB1, is 12 bytes past the start
                // plus the image bytes already sent, leaving room for the header.
                Assert.Equal(12 + image.Count, Convert.ToInt32(b.Substring(5, 8), 16));
                // Next, 4 hex digits give the byte count n, followed by n bytes as hex pairs.
                int n = Convert.ToInt32(b.Substring(13, 4), 16);
                // Each segment's CRC starts fresh and covers only that segment's bytes. The
                // flipped result ends the segment.
                uint crc = StaticHelper.CalculateCrc32();
                for (int i = 0; i < n; i++)
                {
                    byte d = Convert.ToByte(b.Substring(17 + 2 * i, 2), 16);
                    crc = StaticHelper.CalculateCrc32(d, crc);
                    image.Add(d);
                }
                Assert.Equal(StaticHelper.FlipCrc(crc).ToString("X8"), b.Substring(17 + 2 * n));
            }
            // 4 profiles x (8 speakers x 15 + 5 x 10) biquads = 680 biquads; x 6 words x 4 bytes =
            // 16320 bytes.
            Assert.Equal(4 * (8 * 15 + 5 * 10) * 6 * 4, image.Count);
            uint all = StaticHelper.CalculateCrc32();
            foreach (byte d in image)
                all = StaticHelper.CalculateCrc32(d, all);
            all = StaticHelper.FlipCrc(all);
            // The length counts the 12 header bytes as well.
            uint length = (uint)image.Count + 12;
            // The final PRGF11 carries that length and the whole image's flipped CRC.
            Assert.Contains("PRGF11" + length.ToString("X8") + all.ToString("X8"), s);
            // The header is three 4-byte values in BitConverter's byte order: the whole CRC, the
            // length and 2.
            byte[] header = BitConverter.GetBytes(all).Concat(BitConverter.GetBytes(length)).Concat(BitConverter.GetBytes(2)).ToArray();
            // The first PRGB1 segment writes those 12 (0x000C) header bytes at address 0.
            Assert.StartsWith("PRGB100000000000C" + BitConverter.ToString(header).Replace("-", ""), s[1]);
            // The last five setters name the four profiles, then the room.
            Assert.Equal(new[] { "ARCPNM0RoomProf", "ARCPNM1RoomProf", "ARCPNM2RoomProf", "ARCPNM3RoomProf", "ARCNAMDen" }, s.Skip(s.Length - 5).ToArray());
        }

        [Fact]
        public void StrMeasuresTheCapsProfilesWithAnX20Context()
        {
            Processor str = Processor.Lookup("SP141117");
            List<MeasurementInfo> list = null;
            List<Command> setup = null;
            MeasurementContext context = null;
            // No dialog is shown here. The call returns true and fills the list, setup and
            // context.
            Assert.True(str.getMeasurementInfoFromUser(null, ref list, ref setup, ref context, null));
            Assert.Equal(40, list.Count);
            Assert.All(list, m => Assert.Contains(m.getProfile(), str.getCaps().profiles));
            // Config3 counts as measuring itself whether the answer is null or Config3.
            Assert.Equal(BasicProfile.Config3, str.getSimilarProfile(BasicProfile.Config3, context) ?? BasicProfile.Config3);
            // Writing the context must not throw; its output is not checked.
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb))
            {
                w.WriteStartElement("Context");
                str.WriteXmlMeasurementContext(w, context);
                w.WriteEndElement();
            }
            // After its first command, the chirp mode command for Config2 sends ARCPRC2.
            Assert.Equal(new[] { "ARCPRC2" }, Setters(str.getArcChirpModeCommand(false, true, BasicProfile.Config2)).Skip(1).ToArray());
        }

        static string Describe(MeasurementInfo m)
        {
            // Makes one string per measurement from its type, position, profile, speaker and start
            // setters, so two lists compare element by element and in order.
            return m.GetType().Name + " " + m.getListenerPosition() + " " + m.getProfile() + " " + m.getSpeaker() + " " + string.Join(",", Setters(m.getStart()));
        }

        /// <summary>The STR's 40 measurements and its EQ come back from the program's save and open as they were.</summary>
        [Fact]
        public unsafe void StrMeasurementsSaveAndOpenInTheProgram()
        {
            Processor str = Processor.Lookup("SA141117");
            List<MeasurementInfo> list = null;
            List<Command> setup = null;
            MeasurementContext context = null;
            // The return value is ignored; only the filled list and context are used.
            str.getMeasurementInfoFromUser(null, ref list, ref setup, ref context, null);
            ArcDoc.Measurements m = new ArcDoc.Measurements();
            foreach (MeasurementInfo i in list)
                m.Add(i, CCurve.Create(new[] { 20.0, 200.0, 2000.0, 20000.0 }, new[] { 70.0, 72.0, 70.0, 68.0 + i.getListenerPosition() }));
            m.Context = context;
            ArcDoc.TargetInfo t = new ArcDoc.TargetInfo();
            t.TargetCustomizations = Config(str).TargetCustomizations;
            ArcDoc.EqSolution eq = new ArcDoc.EqSolution();
            eq.AddGain(BasicProfile.Config3, BasicSpeaker.FrontRightSub, BasicFrequency.Fs192000, 2.0, 15);
            // The document is built through the controller and passed to SaveAndOpen, which gives
            // back the reopened document.
            ArcDocument doc = SaveAndOpen(new Controller.ArcController(new ArcDocument(ArcDoc.File.Create(str, str.Name, str.Model, m, t, eq, null), null), null));
            BaseMeasurements back = doc.Measurements.Base;
            // The reopened original measurements match the list in count, order and every
            // described field.
            Assert.Equal(list.Select(Describe), back.GetOriginalSpeakerMeasurements().Keys.Select(Describe));
            Assert.IsType<MrxX20MeasurementContext>(back.Context);
            // The single gain added for Config3's front right + sub survives.
            Assert.Equal(2.0, doc.EqResults.TryGetChanEq(BasicProfile.Config3, BasicSpeaker.FrontRightSub, BasicFrequency.Fs192000).gain);
        }
    }
}
