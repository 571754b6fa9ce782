/*
 * Checks parts of the processor library that need no device or window: the model registry, target
 * customisation XML in its current and version 2 forms, the full-range default, the ChanEq save
 * text, a generated high-pass and the checksum. ModelWithSubAndSpeakers and MakeCust give the XML
 * tests a model and a customisation whose values differ per combination, so a mix-up between
 * combinations fails the checks.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using ProcessorLib;
using Xunit;
using static Tests.TestKit;

namespace Tests
{
    public class SharedTests
    {
        [Fact]
        public void EveryRegisteredModelIsFoundByItsModel()
        {
            // Guards the loop below, which would pass vacuously on an empty list.
            Assert.NotEmpty(Processor.ProcessorList);
            foreach (Processor p in Processor.ProcessorList)
                Assert.Same(p, Processor.Lookup(p.Model));
            // An unknown model yields null rather than an exception.
            Assert.Null(Processor.Lookup("no such model"));
        }

        // The first registered model with both a subwoofer and an ordinary speaker combination.
        static Processor ModelWithSubAndSpeakers(out SpeakerCombination sub, out SpeakerCombination[] spkrs)
        {
            foreach (Processor p in Processor.ProcessorList)
            {
                var combos = p.getCaps().combinations;
                // Models without a combination list are skipped.
                if (combos == null) continue;
                sub = combos.FirstOrDefault(c => c.IsSub);
                spkrs = combos.Where(c => !c.IsSub).ToArray();
                // At least two ordinary combinations are needed because the version 2 test edits
                // two channels.
                if (sub != null && spkrs.Length >= 2) return p;
            }
            // The out parameters must be assigned on every path. Both are null when no model
            // qualifies, and callers assert on the returned processor.
            sub = null; spkrs = null;
            return null;
        }

        static TargetCustomizationInfo MakeCust(SpeakerCombination sub, SpeakerCombination[] spkrs)
        {
            var tci = new TargetCustomizationInfo { Name = "Mine", RoomGain = 2.5, MaxEqFs = 500 };
            tci.set_Crossover(sub, 80);
            tci.set_SubInfo(sub, new SubInfo { Order = SubInfo.ORDER.O_4TH, HpFreq = 25, MinSubEqFreq = 30 });
            uint xo = 60;
            foreach (SpeakerCombination c in spkrs)
            {
                // xo rises before each use, so the first combination gets 70, the second 80 and so
                // on. Only the first is full range.
                tci.set_Crossover(c, xo += 10);
                tci.set_IsFullRange(c, xo == 70);
                tci[c] = new SpkrInfo(0.75, SpkrInfo.ORDER.O_3RD);
            }
            return tci;
        }

        [Fact]
        public void TargetCustomizationRoundTripsThroughVersion4Xml()
        {
            SpeakerCombination sub; SpeakerCombination[] spkrs;
            Processor proc = ModelWithSubAndSpeakers(out sub, out spkrs);
            Assert.NotNull(proc);
            string xml = WriteTargetCust(proc, MakeCust(sub, spkrs));
            // The writer emits version 4.
            Assert.Contains("Version=\"4\"", xml);

            TargetCustomizationInfo back = ReadTargetCust(proc, xml);
            Assert.Equal("Mine", back.Name);
            Assert.Equal(2.5, back.RoomGain);
            Assert.Equal(500u, back.MaxEqFs);
            Assert.Equal(80u, back.get_Crossover(sub));
            SubInfo si = back.get_SubInfo(sub);
            Assert.Equal(SubInfo.ORDER.O_4TH, si.Order);
            Assert.Equal(25u, si.HpFreq);
            Assert.Equal(30u, si.MinSubEqFreq);
            uint xo = 60;
            foreach (SpeakerCombination c in spkrs)
            {
                // The same increment replays MakeCust's crossovers (70, 80, ...) in the same
                // combination order.
                Assert.Equal(xo += 10, back.get_Crossover(c));
                Assert.Equal(xo == 70, back.get_IsFullRange(c));
                Assert.Equal(0.75, back[c].Q);
                Assert.Equal(SpkrInfo.ORDER.O_3RD, back[c].hpOrder);
            }
        }

        [Fact]
        public void ACombinationWithACrossoverButNoFullRangeFlagIsNotFullRange()
        {
            var tci = new TargetCustomizationInfo();
            tci.set_Crossover(BasicSpeakerCombination.Center, 80);
            var cfg = new SpeakerConfiguration(new System.Collections.Generic.Dictionary<Profile, TargetCustomizationInfo> { { BasicProfile.Config1, tci } }, null, null, "Den");
            // A crossover alone does not make a combination full range.
            Assert.False(cfg.isFullRange(BasicProfile.Config1, BasicSpeakerCombination.Center));
        }

        [Fact]
        public void Version2FileClampsLpqAndDefaultsHighPassOrderToAuto()
        {
            SpeakerCombination sub; SpeakerCombination[] spkrs;
            Processor proc = ModelWithSubAndSpeakers(out sub, out spkrs);
            var doc = new XmlDocument();
            doc.LoadXml(WriteTargetCust(proc, MakeCust(sub, spkrs)));
            // Marks the file as version 2 and removes HPO from every element that has LPQ, so
            // those channels carry no high-pass order.
            doc.DocumentElement.SetAttribute("Version", "2");
            var chans = doc.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.HasAttribute("LPQ")).ToArray();
            foreach (XmlElement e in chans) e.RemoveAttribute("HPO");
            // Out-of-range Q values: 45 must come back as 30 and 0.2 as 0.5. The first two LPQ
            // elements are taken to be spkrs[0] and spkrs[1].
            chans[0].SetAttribute("LPQ", "45");
            chans[1].SetAttribute("LPQ", "0.2");

            TargetCustomizationInfo back = ReadTargetCust(proc, doc.OuterXml);
            Assert.Equal(30.0, back[spkrs[0]].Q);
            Assert.Equal(0.5, back[spkrs[1]].Q);
            Assert.Equal(SpkrInfo.ORDER.AUTO, back[spkrs[0]].hpOrder);
            // The sub keeps its fourth order, since only the LPQ-bearing elements lost HPO.
            Assert.Equal(SubInfo.ORDER.O_4TH, back.get_SubInfo(sub).Order);
        }

        [Fact]
        public void ChanEqTextRoundTrips()
        {
            ChanEq eq = new ChanEq(2);
            eq.gain = 0.1;
            // A third, a long decimal and 1e-300 must round-trip exactly. The unset coefficients
            // are compared too.
            eq[0].A0 = 1.0 / 3; eq[0].B1 = -1.9876543210123; eq[1].A2 = 1e-300;
            ChanEq back = new ChanEq(eq.asSaveString());
            Assert.Equal(eq.gain, back.gain);
            Assert.Equal(2, back.Count);
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(eq[i].A0, back[i].A0); Assert.Equal(eq[i].A1, back[i].A1); Assert.Equal(eq[i].A2, back[i].A2);
                Assert.Equal(eq[i].B1, back[i].B1); Assert.Equal(eq[i].B2, back[i].B2);
            }
            // A string of three bare numbers is rejected with XmlException.
            Assert.Throws<XmlException>(() => new ChanEq("1 2 3"));
        }

        [Fact]
        public void HighpassLeavesTheOtherSlotsPassThrough()
        {
            // One shared Biquad in every slot would make this a fourth-order high-pass.
            ChanEq eq = EqGen.MakeSpeakerHighpass_2ndOrder(2, 80, 48000);
            Assert.NotEqual(0.0, eq[0].B1);
            // Slot 1 must be the identity biquad, with A0 of 1 and B1 of 0.
            Assert.Equal(1.0, eq[1].A0);
            Assert.Equal(0.0, eq[1].B1);
        }

        [Fact]
        public void ChecksumIsCrc32()
        {
            // CRC-32 of the ASCII digits "123456789" is 0xCBF43926 (the standard check value of the
            // reflected polynomial 0xEDB88320, started at and finally inverted with 0xFFFFFFFF).
            Module1.InitChecksum();
            // InitChecksum runs first. The value then flows from StartChecksum through one
            // UpdateChecksum call per byte into FinishChecksum.
            uint crc = Module1.StartChecksum();
            foreach (byte b in Encoding.ASCII.GetBytes("123456789"))
                crc = Module1.UpdateChecksum(b, crc);
            Assert.Equal(0xCBF43926u, Module1.FinishChecksum(crc));
        }
    }
}
