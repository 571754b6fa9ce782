/*
 * Checks what the subwoofer Processors of the usb and pml families build: arc mode enter and exit
 * commands, chirp start and stop, the five-position measurement list, and the upload and firmware
 * command lists. It also covers target customisation through XML, a save and reopen of a whole
 * document, and the customisation dialog. The dialog tests answer the dialog in the handler given
 * to WhenDialogShows, picking values and pressing OK or Cancel, then read what
 * getTargetCustomizationInfoFromUser returned through its ref dictionary. In the Setters arrays, a
 * null marks a command with no setter, such as the V2 getter.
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
    /// <summary>The USB and PML subwoofers and their target customisation dialog.</summary>
    [Collection("WinForms")]
    public class SubsTests
    {
        [Fact]
        public void ArcModeIsEnteredAndLeftThroughTheApplication()
        {
            Processor usb = Processor.Lookup("X850");
            List<Command> enter = usb.getArcModeEnterCommand(true);
            // The enter list starts with a command that only has the getter V2.
            Assert.Equal("V2", enter[0].getter());
            Assert.Equal(new[] { null, "B", "t0" }, Setters(enter));
            // The exit list has the same start as the enter list, with t1 placed before t0.
            Assert.Equal(new[] { null, "B", "t1", "t0" }, Setters(usb.getArcModeExitCommand()));

            Processor pml = Processor.Lookup("SW110");
            // With true, the pml model enters with four setters; with false, only the first of
            // them is sent.
            Assert.Equal(new[] { "CTRL1", "Z1POW1", "ARCMEN0", "ARCPRC0" }, Setters(pml.getArcModeEnterCommand(true)));
            Assert.Equal(new[] { "CTRL1" }, Setters(pml.getArcModeEnterCommand(false)));
            Assert.Equal(new[] { "CTRL0" }, Setters(pml.getArcModeExitCommand()));
        }

        [Fact]
        public void ChirpStartsAndStops()
        {
            Processor usb = Processor.Lookup("MILENIA");
            Speaker sub = usb.getCaps().speakers[0];
            // The room is measured without EQ (t3); the stop command stops the chirp (t4).
            Assert.Equal(new[] { "t3" }, Setters(usb.getArcChirpCommand(sub)));
            Assert.Equal(new[] { "t4" }, Setters(usb.getStopArcChirpCommand()));

            Processor pml = Processor.Lookup("DSW226");
            // The pml chirp pair is the same ARCCRP1/ARCCRP0 strings the measuring tests count.
            Assert.Equal(new[] { "ARCCRP1" }, Setters(pml.getArcChirpCommand(sub)));
            Assert.Equal(new[] { "ARCCRP0" }, Setters(pml.getStopArcChirpCommand()));
        }

        [Fact]
        public void FiveSubwooferMeasurementsEachSweepingTheChirp()
        {
            Processor usb = Processor.Lookup("SEISMIC 110");
            List<MeasurementInfo> list = null;
            List<Command> setup = null;
            MeasurementContext context = null;
            // With a null window and null refs, the call returns true without a prompt and fills
            // all three refs.
            Assert.True(usb.getMeasurementInfoFromUser(null, ref list, ref setup, ref context, null));
            // One measurement per listener position, numbered 0 to 4.
            Assert.Equal(new uint[] { 0, 1, 2, 3, 4 }, list.Select(m => m.getListenerPosition()).ToArray());
            Assert.All(list, m => Assert.Equal("Subwoofer", m.getSpeaker().Name));
            // Each entry's start and stop are the model's chirp and stop commands. Only the first
            // entry is checked.
            Assert.Equal(Setters(usb.getArcChirpCommand(list[0].getSpeaker())), Setters(list[0].getStart()));
            Assert.Equal(Setters(usb.getStopArcChirpCommand()), Setters(list[0].getStop()));
            Assert.Empty(setup);
            Assert.NotNull(context);
        }

        [Fact]
        public void TargetCustomisationRoundTripsThroughXml()
        {
            Processor usb = Processor.Lookup("PRESTIGE 1000SW");
            // The first combination is taken as the sub.
            SpeakerCombination sub = usb.getCaps().combinations[0];
            TargetCustomizationInfo tci = new TargetCustomizationInfo();
            tci.Name = "Den";
            tci.RoomGain = 2.5;
            tci.MaxEqFs = 300;
            tci.set_Crossover(sub, 150);
            SubInfo si = new SubInfo();
            si.Order = SubInfo.ORDER.O_4TH;
            si.HpFreq = 25;
            tci.set_SubInfo(sub, si);

            // Written and read back through the same processor.
            TargetCustomizationInfo back = ReadTargetCust(usb, WriteTargetCust(usb, tci));
            Assert.Equal("Den", back.Name);
            Assert.Equal(2.5, back.RoomGain);
            Assert.Equal(300u, back.MaxEqFs);
            Assert.Equal(150u, back.get_Crossover(sub));
            Assert.Equal(SubInfo.ORDER.O_4TH, back.get_SubInfo(sub).Order);
            Assert.Equal(25u, back.get_SubInfo(sub).HpFreq);
        }

        [Fact]
        public unsafe void AnAutoHighPassTargetIsTheSameAfterSaveAndOpen()
        {
            Processor usb = Processor.Lookup("X850");
            Profile p = usb.getCaps().profiles[0];
            Speaker sub = usb.getCaps().speakers[0];
            // 31 third-octave points from 20 Hz. For example, i = 3 gives 40 Hz and i = 30 gives
            // 20·2^10 = 20480 Hz.
            double[] f = Enumerable.Range(0, 31).Select(i => 20 * Math.Pow(2, i / 3.0)).ToArray();
            ArcDoc.Measurements m = new ArcDoc.Measurements();
            // A flat 80 dB measurement of the sub at position 0.
            m.Add(TestDocs.Info(usb, p, sub, 0), CCurve.Create(f, f.Select(x => 80.0).ToArray()));
            TargetCustomizationInfo tci = new TargetCustomizationInfo();
            tci.MaxEqFs = 400;
            tci.set_Crossover(sub.Combination, 120);
            // A default SubInfo under a 120 Hz crossover is the auto high-pass case the test is
            // named for.
            tci.set_SubInfo(sub.Combination, new SubInfo());
            ArcDoc.TargetInfo t = new ArcDoc.TargetInfo();
            t.TargetCustomizations = new Dictionary<Profile, TargetCustomizationInfo> { { p, tci } };
            ArcDocument doc = new ArcDocument(ArcDoc.File.Create(usb, usb.Name, usb.Model, m, t, null, new ArcDoc.PrintInfoFromUser()), null);
            ArcDocument opened = SaveAndOpen(new Controller.ArcController(doc, null));
            foreach (double x in f)
                Assert.Equal(CCurve.MagnitudeAt(doc.GetTargetCurve(p, sub).GetCurve(), x), CCurve.MagnitudeAt(opened.GetTargetCurve(p, sub).GetCurve(), x), 6);

            // Without a crossover no SubInfo is saved, so the dialog leaves AUTO as it is: order box empty.
            TargetCustomizationInfo none = new TargetCustomizationInfo();
            // No crossover is set here, unlike the document above.
            none.set_SubInfo(sub.Combination, new SubInfo());
            Dictionary<Profile, TargetCustomizationInfo> custInfo = new Dictionary<Profile, TargetCustomizationInfo> { { p, none } };
            int shown = 0;
            WhenDialogShows("EvsaVioTargetCustomization", d =>
            {
                // Records the order box's selection before pressing OK; -1 means no item was
                // selected.
                shown = ((ComboBox)Find(d, "order0")).SelectedIndex;
                ((Button)Find(d, "okBtn")).PerformClick();
            });
            // The arguments are a null owner, each profile's combinations, a detector, the ref
            // customisations, 75 dB per profile, and empty remaining dictionaries.
            Assert.True(usb.getTargetCustomizationInfoFromUser(null,
                new Dictionary<Profile, List<SpeakerCombination>> { { p, new List<SpeakerCombination> { sub.Combination } } },
                new Detector(), ref custInfo,
                new Dictionary<Profile, double> { { p, 75.0 } },
                new Dictionary<Profile, double>(),
                new Dictionary<Profile, Dictionary<Speaker, double>>()));
            Assert.Equal(-1, shown);
            // OK keeps the order at AUTO because the box had nothing selected.
            Assert.Equal(SubInfo.ORDER.AUTO, custInfo[p].get_SubInfo(sub.Combination).Order);
        }

        [Fact]
        public void UsbSubUploadWritesTheEqIntoTheRoomEqSegment()
        {
            Processor usb = Processor.Lookup("X850");
            EqCaps caps = usb.getCaps();
            Profile p = caps.profiles[0];
            ChanEq ceq = new ChanEq(1);
            Eq eq = new Eq();
            // A one-biquad ChanEq for profile p, the first speaker and the first sample rate.
            eq[p, caps.speakers[0], caps.sampleFs[0]] = ceq;
            TargetCustomizationInfo tci = new TargetCustomizationInfo();
            tci.RoomGain = 6.0;
            SpeakerConfiguration config = new SpeakerConfiguration(
                new Dictionary<Profile, TargetCustomizationInfo> { { p, tci } },
                new Dictionary<Profile, Dictionary<Speaker, double>>(),
                new Dictionary<Profile, double>(), "Room");

            List<Command> cmds = usb.getUploadCommands(eq, config, null);
            string[] s = Setters(cmds);
            Assert.Equal("V2", cmds[0].getter());
            // The first six entries are fixed. Index 6 carries the coefficient data and is checked
            // separately below.
            Assert.Equal(new[] { null, "b", "h0", "a52C0", "sa0", "<SEND_WITH_FAKE_RX_LF>u50" }, s.Take(6).ToArray());
            // After the data come the same four entries as the exit list checked in the first
            // test.
            Assert.Equal(new[] { null, "B", "t1", "t0" }, s.Skip(7).ToArray());
            // 10 biquads of 16 bytes; the 6 dB room gain (x1.995) is in the first biquad only, the
            // nine padding biquads pass through.
            string data = s[6];
            // 10 biquads × 16 bytes = 160 bytes, at two hex characters each, gives 320.
            Assert.Equal(320, data.Length);
            Assert.Equal("00000000B17F00000000000000000000", data.Substring(0, 32));
            // The second 16-byte block is a padding biquad.
            Assert.Equal("00000000FF3F00000000000000000000", data.Substring(32, 32));
        }

        [Fact]
        public void PmlUploadPutsTheHeaderBlockAfterTheErase()
        {
            Processor pml = Processor.Lookup("SW112");
            EqCaps caps = pml.getCaps();
            Eq eq = new Eq();
            SpeakerConfiguration config = new SpeakerConfiguration(
                new Dictionary<Profile, TargetCustomizationInfo>(),
                new Dictionary<Profile, Dictionary<Speaker, double>>(),
                new Dictionary<Profile, double>(), "Room");
            // Even an empty Eq with no customisations yields the full program sequence.
            string[] s = Setters(pml.getUploadCommands(eq, config, null));
            // Erase, 12-byte header at 0, 200 bytes of coefficients in two blocks from 12, startup.
            Assert.Equal(5, s.Length);
            Assert.Equal("PRGS11", s[0]);
            Assert.StartsWith("PRGB100000000000C", s[1]);
            Assert.StartsWith("PRGB10000000C0080", s[2]);
            Assert.StartsWith("PRGB10000008C0048", s[3]);
            Assert.StartsWith("PRGF11000000D4", s[4]);
        }

        [Fact]
        public void PmlFirmwareUpdateSendsTheFile()
        {
            Processor pml = Processor.Lookup("SW108");
            string file = Path.GetTempFileName();
            try
            {
                // 300 bytes, where the byte cast wraps 256–299 around to 0–43.
                File.WriteAllBytes(file, Enumerable.Range(0, 300).Select(i => (byte)i).ToArray());
                List<Command> cmds;
                using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
                {
                    // The reader is closed before the assertions run, and the finally block
                    // deletes the file even when a check fails.
                    cmds = pml.GetFirmwareReprogrammer().getUpdateCommands(r, file);
                }
                Assert.NotEmpty(cmds);
                // Every command must carry a setter or a getter, so none is empty.
                Assert.All(cmds, c => Assert.True(c.setter() != null || c.getter() != null));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void DialogReturnsWhatTheUserPicked()
        {
            Processor usb = Processor.Lookup("Persona sub");
            EqCaps caps = usb.getCaps();
            Profile p = caps.profiles[0];
            SpeakerCombination sub = caps.combinations[0];
            Detector detector = new Detector();
            // Starts null; the call fills it for the profile.
            Dictionary<Profile, TargetCustomizationInfo> custInfo = null;
            WhenDialogShows("EvsaVioTargetCustomization", f =>
            {
                // Pick selects a combo item by its displayed text.
                Pick((ComboBox)Find(f, "crossover0"), "150 Hz");
                Pick((ComboBox)Find(f, "order0"), "4th Order");
                ((NumericUpDown)Find(f, "roomGain")).Value = 2.5m;
                ((Button)Find(f, "okBtn")).PerformClick();
            });
            bool ok = usb.getTargetCustomizationInfoFromUser(null,
                new Dictionary<Profile, List<SpeakerCombination>> { { p, new List<SpeakerCombination> { sub } } },
                detector, ref custInfo,
                new Dictionary<Profile, double> { { p, 75.0 } },
                new Dictionary<Profile, double>(),
                new Dictionary<Profile, Dictionary<Speaker, double>>());
            Assert.True(ok);
            TargetCustomizationInfo tci = custInfo[p];
            Assert.Equal(150u, tci.get_Crossover(sub));
            Assert.Equal(SubInfo.ORDER.O_4TH, tci.get_SubInfo(sub).Order);
            Assert.Equal(2.5, tci.RoomGain);
            // The handler never touches MaxEqFs, so this 400 comes from the dialog itself.
            Assert.Equal(400u, tci.MaxEqFs);
            // The detector must have counted curves during the dialog.
            Assert.True(detector.curves > 0);
        }

        [Fact]
        public void CancelledDialogLeavesTheCustomisationAlone()
        {
            Processor pml = Processor.Lookup("SW110X");
            EqCaps caps = pml.getCaps();
            Profile p = caps.profiles[0];
            SpeakerCombination sub = caps.combinations[0];
            TargetCustomizationInfo tci = new TargetCustomizationInfo();
            tci.Name = "Den";
            tci.MaxEqFs = 400;
            tci.set_Crossover(sub, 200);
            tci.set_SubInfo(sub, new SubInfo());
            Dictionary<Profile, TargetCustomizationInfo> custInfo = new Dictionary<Profile, TargetCustomizationInfo> { { p, tci } };
            WhenDialogShows("EvsaVioTargetCustomization", f =>
            {
                Pick((ComboBox)Find(f, "crossover0"), "120 Hz");
                ((Button)Find(f, "cancelBtn")).PerformClick();
            });
            bool ok = pml.getTargetCustomizationInfoFromUser(null,
                new Dictionary<Profile, List<SpeakerCombination>> { { p, new List<SpeakerCombination> { sub } } },
                new Detector(), ref custInfo,
                new Dictionary<Profile, double> { { p, 75.0 } },
                new Dictionary<Profile, double>(),
                new Dictionary<Profile, Dictionary<Speaker, double>>());
            // Cancel makes the call return false.
            Assert.False(ok);
            // The dictionary keeps the very same object, still at 200 Hz, even though 120 Hz was
            // picked before cancelling.
            Assert.Same(tci, custInfo[p]);
            Assert.Equal(200u, custInfo[p].get_Crossover(sub));
        }
    }
}
