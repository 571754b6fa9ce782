/*
 * Builds two shared, read-only lookup lists once, when the class is first used. One pairs each
 * valid woofer crossover frequency with a label made from the "{0} Hz" pattern. The other pairs
 * each high-pass order, from flat through 16th, with its display name.
 */
using ProcessorLib;
using System;
using System.Collections.Generic;

namespace PriveRel
{
    class EvsaVioStaticHelpers
    {
        public static readonly GenericCrossoverList crossoverStringsWoofer;
        public static readonly GenericSubOrderList hpOrder;
        /// <summary>
        /// Runs once before first use, so both lists are already filled whenever they are read.
        /// </summary>
        static EvsaVioStaticHelpers()
        {
            crossoverStringsWoofer = new GenericCrossoverList();
            hpOrder = new GenericSubOrderList();

            // The range has one value, so this list gets a single entry: 500 paired with the label
            // formatted from the "{0} Hz" pattern.
            foreach (uint crossover in GetValidCrossoverRangeWoofer())
            {
                var s = FormatHelper.Format("{0} Hz", crossover);
                crossoverStringsWoofer.Add(crossover, s);
            }

            // Insertion order sets each entry's index, so FLAT is index 0 and O_16TH is index 16
            // for lookups by index.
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
        }

        /// <summary>
        /// Returns a new list on each call, so callers cannot change the range the static
        /// constructor reads.
        /// </summary>
        public static List<UInt32> GetValidCrossoverRangeWoofer()
        {
            var l = new List<UInt32>();

            l.Add(500);

            return l;
        }
    }
}
