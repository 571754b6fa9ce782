/*
 * Builds the shared lookup lists for crossover frequencies and filter orders in the static
 * constructor, which runs once before the class is first used. GetValidCrossoverRange yields
 * 20–200 Hz in 1 Hz steps, 181 values. GetValidCrossoverRangeWoofer yields 300–350 Hz, 51 values.
 * Each value is paired with an "N Hz" label. The extended list is the normal list with a "Flat"
 * entry under value 10 placed first, so it holds 182 entries.
 */
using System;
using System.Collections.Generic;
using ProcessorLib;

namespace UniFiBasePrivate
{
    class UniFiStaticHelpers
    {
        public static readonly GenericCrossoverList crossoverStrings = new GenericCrossoverList();
        public static readonly GenericCrossoverList crossoverStringsExtended = new GenericCrossoverList();
        public static readonly GenericCrossoverList crossoverStringsWoofer = new GenericCrossoverList();
        public static readonly GenericSubOrderList hpOrder = new GenericSubOrderList();
        public static readonly GenericSpkrOrderList frontHpOrder = new GenericSpkrOrderList();
        static UniFiStaticHelpers()
        {
            // This is added before the loop so "Flat" comes first. The value 10 is below the 20 Hz
            // start, so it cannot clash with a real frequency.
            crossoverStringsExtended.Add(10u, "Flat");
            foreach (uint cross in UniFiStaticHelpers.GetValidCrossoverRange())
            {
                String crossStr = FormatHelper.Format("{0} Hz", cross);
                crossoverStrings.Add(cross, crossStr);
                crossoverStringsExtended.Add(cross, crossStr);
            }

            foreach (uint cross in UniFiStaticHelpers.GetValidCrossoverRangeWoofer())
            {
                String crossStr = FormatHelper.Format("{0} Hz", cross);
                crossoverStringsWoofer.Add(cross, crossStr);
            }

            // Seventeen entries, Flat followed by 1st to 16th order, added in ascending order.
            hpOrder.Add(SubInfo.ORDER.FLAT, "Flat");
            hpOrder.Add(SubInfo.ORDER.O_1ST, "1st Order");
            hpOrder.Add(SubInfo.ORDER.O_2ND, "2nd Order");
            hpOrder.Add(SubInfo.ORDER.O_3RD, "3rd Order");
            hpOrder.Add(SubInfo.ORDER.O_4TH, "4th Order");
            hpOrder.Add(SubInfo.ORDER.O_5TH, "5th Order");
            hpOrder.Add(SubInfo.ORDER.O_6TH, "6th Order");
            hpOrder.Add(SubInfo.ORDER.O_7TH, "7th Order");
            hpOrder.Add(SubInfo.ORDER.O_8TH, "8th Order");
            hpOrder.Add(SubInfo.ORDER.O_9TH, "9th Order");
            hpOrder.Add(SubInfo.ORDER.O_10TH, "10th Order");
            hpOrder.Add(SubInfo.ORDER.O_11TH, "11th Order");
            hpOrder.Add(SubInfo.ORDER.O_12TH, "12th Order");
            hpOrder.Add(SubInfo.ORDER.O_13TH, "13th Order");
            hpOrder.Add(SubInfo.ORDER.O_14TH, "14th Order");
            hpOrder.Add(SubInfo.ORDER.O_15TH, "15th Order");
            hpOrder.Add(SubInfo.ORDER.O_16TH, "16th Order");

            // Each entry's index is its position, so 1st Order is index 0 and 6th Order is index
            // 5. This list has no Flat entry.
            frontHpOrder.Add(SpkrInfo.ORDER.O_1ST, "1st Order");
            frontHpOrder.Add(SpkrInfo.ORDER.O_2ND, "2nd Order");
            frontHpOrder.Add(SpkrInfo.ORDER.O_3RD, "3rd Order");
            frontHpOrder.Add(SpkrInfo.ORDER.O_4TH, "4th Order");
            frontHpOrder.Add(SpkrInfo.ORDER.O_5TH, "5th Order");
            frontHpOrder.Add(SpkrInfo.ORDER.O_6TH, "6th Order");
        }
        public static List<uint> GetValidCrossoverRange()
        {
            var results = new List<uint>();

            // The bounds are inclusive: 20 through 200 gives 181 values, and each call builds a
            // new list.
            for (int hz = 20; hz <= 200; hz++)
            {
                results.Add((uint)hz);
            }
            return results;
        }
        public static List<uint> GetValidCrossoverRangeWoofer()
        {
            var results = new List<uint>();

            // 300 through 350 inclusive gives 51 values.
            for (int hz = 300; hz <= 350; hz++)
            {
                results.Add((uint)hz);
            }
            return results;
        }
    }
}
