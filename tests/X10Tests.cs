/*
 * Checks the MRX 710, found by name, through the processor's own calls. Command lists for ARC
 * mode, chirps, the reference level and uploads are compared by their setter strings. Its two
 * dialogs are driven by queuing control edits that run once the modal dialog is visible. Target
 * customizations are written to XML and read back, both with and without the channel name.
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
    [Collection("WinForms")]
    public class X10Tests
    {
        /// <summary>
        /// Each access calls Processor.Lookup again, so every test reaches the processor only
        /// through that lookup by name.
        /// </summary>
        static Processor Mrx710 { get { return Processor.Lookup("MRX 710"); } }

        /// <summary>
        /// Returns the first item whose Name equals name, and First throws if none matches.
        /// Anything that is not a Speaker is cast to SpeakerCombination, so T must be one of those
        /// two types or the cast throws.
        /// </summary>
        static T Caps<T>(IEnumerable<T> items, string name)
        {
            return items.First(i => (i is Speaker ? ((Speaker)(object)i).Name : ((SpeakerCombination)(object)i).Name) == name);
        }

        // Runs act on the dialog once it is shown modally by the call that follows.
        static void WhenShown(Action<Form> act)
        {
            // A Windows Forms timer ticks on the UI thread's message loop, which the modal dialog
            // keeps pumping while the call under test blocks. Every 50 ms it looks for a visible
            // form.
            var t = new Timer { Interval = 50 };
            t.Tick += (s, e) =>
            {
                // The last visible open form is taken as the dialog. Until one exists, the tick
                // just returns and waits for the next.
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible);
                if (f == null) return;
                // The timer is stopped and disposed before act runs, so act runs only once, on the
                // first tick that finds a form.
                t.Stop();
                t.Dispose();
                act(f);
            };
            // Starting here, before the blocking call, is required, since no further test code
            // runs until the modal dialog closes.
            t.Start();
        }

        static T Find<T>(Form f, string name) where T : Control
        {
            // Searches all nested child controls by name. Single throws unless exactly one
            // matches, and the cast throws if that control has another type.
            return (T)f.Controls.Find(name, true).Single();
        }

        [Fact]
        public void EnterAndExitArc()
        {
            List<Command> enter = Mrx710.getArcModeEnterCommand(true);
            Assert.Equal("Z1POW?", enter[0].getter());
            // Skip(2) passes over the first two commands to reach the mute and ARC request
            // setters. Exit undoes them in reverse order: ARC release first, then unmute.
            Assert.Equal(new[] { "Z1MUT1", "ARCREQ1" }, Setters(enter.Skip(2)));
            Assert.Equal(new[] { "ARCREQ0", "Z1MUT0" }, Setters(Mrx710.getArcModeExitCommand()));
        }

        [Fact]
        public void ChirpCommandsSweepTheSpeakerByItsMask()
        {
            Speaker backLeft = Caps(Mrx710.getCaps().speakers, "Back Left");
            // The chirp mutes zone 1, sends one chirp code, stops it, unmutes, and then sends the
            // Back Left code. Stopping needs only the short stop command.
            Assert.Equal(new[] { "Z1MUT1", "ARCCRP0001", "ARCCRP0", "Z1MUT0", "ARCCRP0020" }, Setters(Mrx710.getArcChirpCommand(backLeft)));
            Assert.Equal(new[] { "ARCCRP0" }, Setters(Mrx710.getStopArcChirpCommand()));
        }

        [Fact]
        public void MeasurementPromptChoicesGiveTheMeasurementList()
        {
            var list = new List<MeasurementInfo>();
            var setup = new List<Command>();
            MeasurementContext ctx = null;
            // Registered before getMeasurementInfoFromUser, which shows the dialog modally and
            // does not return until okBtn closes it.
            WhenShown(f =>
            {
                // Profile 1's center is switched off, leaving five speakers per position.
                Find<CheckBox>(f, "pf1CenterEnable").Checked = false;
                // Zone 2 drives no back speakers.
                Find<ComboBox>(f, "backAmpSelection").SelectedIndex = 1;
                Find<Button>(f, "okBtn").PerformClick();
            });
            // The call returns true only because OK was clicked.
            Assert.True(Mrx710.getMeasurementInfoFromUser(null, ref list, ref setup, ref ctx, null));
            // Five positions (the fewest) of five speakers, profile 2 being the same as profile 1.
            Assert.Equal(25, list.Count);
            // The order is the processor's: the right surround comes before the left.
            Assert.Equal(new[] { "Front Left", "Front Right", "Surround Right", "Surround Left", "Subwoofer" }, list.Take(5).Select(m => m.getSpeaker().Name));
            Assert.All(list, m => Assert.Equal("Config 1", m.getProfile().Name));
            // Positions count from zero, so the 25th entry is the fifth speaker at position 4.
            Assert.Equal(4u, list[24].getListenerPosition());
            Assert.Equal("ARCCRP0001", list[0].getStart()[0].setter());
            // Setup sends the back amp selection first, then the same mute, chirp, stop and unmute
            // sequence as the chirp command.
            Assert.Equal(new[] { "ARCBAS1", "Z1MUT1", "ARCCRP0001", "ARCCRP0", "Z1MUT0" }, Setters(setup));
            // Combo index 1 is Zone 2, and it comes back in the context returned through ref.
            Assert.Equal(MrxX10.BACK_AMP_SELECTION.Zone2, ((MrxX10.MrxX10MeasurementContext)ctx).BackAmpSelection);
        }

        [Fact]
        public void RefLevelQueryReadsTheValueAfterItsPrefix()
        {
            CommandWithResult q = Mrx710.getRefLevelQuery();
            // The query only reads, so it has no setter.
            Assert.Null(q.setter());
            // The prefix is the getter's text with its trailing question mark removed.
            string prefix = q.getter().TrimEnd('?');
            // An empty prefix would let the OK check below pass for any reply.
            Assert.NotEmpty(prefix);
            // A reply without the prefix gives RETRY, so an unrelated line such as a mute echo is
            // passed over rather than failed.
            Assert.Equal(Command.Result.RETRY, q.isRespOk("Z1MUT1"));
            Assert.Equal(Command.Result.OK, q.isRespOk(prefix + "-12.5"));
            // result keeps the text after the prefix as a string, here -12.5.
            Assert.Equal("-12.5", q.result());
        }

        static Dictionary<Profile, List<SpeakerCombination>> SpkrList(params string[] names)
        {
            EqCaps caps = Mrx710.getCaps();
            var list = names.Select(n => Caps(caps.combinations, n)).ToList();
            // Every profile maps to the same list instance, so changing one profile's list changes
            // them all.
            return caps.profiles.ToDictionary(p => p, p => list);
        }

        [Fact]
        public void CustomizationDialogReturnsWhatTheUserPicked()
        {
            var spkrList = SpkrList("Fronts", "Center", "Surrounds", "Subwoofer");
            Profile cfg1 = spkrList.Keys.First(), cfg2 = spkrList.Keys.Last();
            // Index 1 is Center, following the order of the names passed to SpkrList.
            SpeakerCombination center = spkrList[cfg1][1];
            Dictionary<Profile, TargetCustomizationInfo> cust = null;
            WhenShown(f =>
            {
                ComboBox xo = Find<ComboBox>(f, "pf1CenterCrossover");
                // The crossover is chosen by its display text. If 100 Hz is not offered, IndexOf
                // gives -1, which clears the selection.
                xo.SelectedIndex = xo.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf("100 Hz");
                Find<CheckBox>(f, "pf1CenterFullRange").Checked = true;
                Find<TextBox>(f, "pf2Name").Text = "Movies";
                // Backs are not in the speaker lists, and their crossover box is expected to be
                // disabled.
                Assert.False(Find<ComboBox>(f, "pf1BacksCrossover").Enabled);
                Find<Button>(f, "okBtn").PerformClick();
            });
            Assert.True(Mrx710.getTargetCustomizationInfoFromUser(null, spkrList, null, ref cust, null, null, null));
            // Config 1 takes the picked 100 Hz and full range. Config 2 keeps 80 Hz, since only
            // its name was changed.
            Assert.Equal(100u, cust[cfg1].get_Crossover(center));
            Assert.True(cust[cfg1].get_IsFullRange(center));
            Assert.Equal(80u, cust[cfg2].get_Crossover(center));
            // pf2Name sets the second profile's name.
            Assert.Equal("Movies", cust[cfg2].Name);
        }

        [Fact]
        public void CancelledCustomizationLeavesTheCallersSettings()
        {
            var spkrList = SpkrList("Fronts", "Subwoofer");
            // Each profile gets a default customization named Mine, the settings the caller
            // already holds.
            var mine = spkrList.Keys.ToDictionary(p => p, p => MrxX10.MrxX10Helper.MakeDefaultCustomizationInfo(spkrList[p], "Mine"));
            Dictionary<Profile, TargetCustomizationInfo> cust = mine;
            WhenShown(f =>
            {
                Find<TextBox>(f, "pf1Name").Text = "Other";
                Find<Button>(f, "cancelBtn").PerformClick();
            });
            // Cancel returns false and leaves the ref argument alone. cust is still the same
            // dictionary, and the name typed into pf1Name never reaches it.
            Assert.False(Mrx710.getTargetCustomizationInfoFromUser(null, spkrList, null, ref cust, null, null, null));
            Assert.Same(mine, cust);
            Assert.Equal("Mine", cust.Values.First().Name);
        }

        [Fact]
        public void TargetCustomizationXmlRoundTripsAndReadsCombinationsByNumber()
        {
            EqCaps caps = Mrx710.getCaps();
            SpeakerCombination fronts = Caps(caps.combinations, "Fronts"), backs = Caps(caps.combinations, "Backs"), sub = Caps(caps.combinations, "Subwoofer");
            TargetCustomizationInfo tci = MrxX10.MrxX10Helper.MakeDefaultCustomizationInfo(new List<SpeakerCombination> { fronts, backs, sub }, "Cfg");
            // The defaults for fronts, backs and sub are kept, except that the backs crossover is
            // raised to 110.
            tci.set_Crossover(backs, 110);
            string xml = WriteTargetCust(Mrx710, tci);
            // Each channel is written with its name in nC, its number in C and its crossover in
            // XOver; Backs is number 3.
            Assert.Contains("nC=\"Backs\" C=\"3\" XOver=\"110\"", xml);
            // Without its name a channel is found by its number.
            TargetCustomizationInfo back = ReadTargetCust(Mrx710, xml.Replace("nC=\"Backs\" ", ""));
            Assert.Equal("Cfg", back.Name);
            Assert.Equal(110u, back.get_Crossover(backs));
            Assert.False(back.get_IsFullRange(fronts));
            // Unchanged defaults read back too: the fronts are not full range, and the sub's
            // high-pass is 20 Hz.
            Assert.Equal(20u, back.get_SubInfo(sub).HpFreq);
        }

        /// <summary>
        /// Adds nothing to SystemEq. The upload test fills it with a single gain through AddGain.
        /// </summary>
        class SmallEq : SystemEq
        {
        }

        [Fact]
        public void UploadCommandsForASmallEq()
        {
            EqCaps caps = Mrx710.getCaps();
            Profile cfg1 = caps.profiles[0];
            Speaker fl = Caps(caps.speakers, "Front Left"), subSpk = Caps(caps.speakers, "Subwoofer");
            SpeakerCombination fronts = Caps(caps.combinations, "Fronts"), sub = Caps(caps.combinations, "Subwoofer");
            var eq = new SmallEq();
            // One gain is set for Front Left in the first profile at the first sample rate; every
            // other channel stays empty.
            eq.AddGain(cfg1, fl, caps.sampleFs[0], 0.5, 8);
            var tc = caps.profiles.ToDictionary(p => p, p => MrxX10.MrxX10Helper.MakeDefaultCustomizationInfo(new List<SpeakerCombination> { fronts, sub }, "Cinema"));
            var levels = new Dictionary<Profile, Dictionary<Speaker, double>> { { cfg1, new Dictionary<Speaker, double> { { fl, -3.4 } } } };
            // Room gain 4 for the first profile and room name MyRoom.
            var spkrConfig = new SpeakerConfiguration(tc, levels, new Dictionary<Profile, double> { { cfg1, 4 } }, "MyRoom");
            // The back amp set to Zone 2 produces the ARCBAS1 setter checked at the end.
            var ctx = new MrxX10.MrxX10MeasurementContext { BackAmpSelection = MrxX10.BACK_AMP_SELECTION.Zone2 };
            // The checksum queries have no setter.
            string[] s = Setters(Mrx710.getUploadCommands(eq, spkrConfig, ctx)).Where(c => c != null).ToArray();
            // The upload is bracketed: ARCVAL0 first, and last the room name, ARCENS991 and
            // ARCVAL1.
            Assert.Equal("ARCVAL0", s[0]);
            Assert.Equal(new[] { "ARCNAMMyRoom", "ARCENS991", "ARCVAL1" }, s.Skip(s.Length - 3));
            // Word count 2973 (8 speakers x 9 rates x 8 biquads x 5 = 2880 coefficients, 2 zero words,
            // 91 burst headers), then the first burst header.
            Assert.StartsWith("ARCBLK000000000B9DF51F00000000000000000000", s.First(c => c.StartsWith("ARCBLK")));
            // Each ARCBLK setter is a 10-character prefix and address followed by 32 words of 8
            // hex digits: 10 + 256 = 266 characters.
            Assert.All(s.Where(c => c.StartsWith("ARCBLK")), c => Assert.Equal(10 + 32 * 8, c.Length));
            // Each profile pads to 3 blocks of 1024 words.
            Assert.Equal(6, s.Count(c => c.StartsWith("ARCBWR")));
            Assert.Contains("ARCPNM0Cinema", s);
            Assert.Contains("ARCSES010", s);
            Assert.Contains("ARCXOS00080", s);
            Assert.Contains("ARCXOS04120", s);
            // Front Left's -3.4 dB level is sent as -3.
            Assert.Contains("ARCSLS00-3", s);
            // The sub's level carries the room gain (4 dB by default).
            Assert.Contains("ARCSLS074", s);
            Assert.Contains("ARCCLS04", s);
            Assert.Contains("ARCBAS1", s);
        }
    }
}
