/*
 * Converts a channel EQ into a list of UniFiBaseBiquad sections, or builds a given number of
 * default sections. The combined gain is never spread across sections. It is applied entirely to
 * the first biquad through ApplyGain, and later sections are left as built. When there are no
 * biquads, the gain is dropped without being applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProcessorLib;

namespace UniFiBasePrivate
{
    class UniFiBaseChanEq
    {
        public UniFiBaseChanEq(ChanEq eq, double gain, bool restrict_gain_to_2)
        {
            // The overall gain is the channel's gain times the caller's factor. For example, 1.5 ×
            // 2.0 = 3.0, which the restricted form then caps to 2.0.
            double local_gain = eq.gain * gain;
            if (restrict_gain_to_2)
            {
                local_gain = Math.Min(local_gain, 2.0);
            }

            this.biquads = new List<UniFiBaseBiquad>(eq.biquads.Count);
            foreach (Biquad bqd in eq.biquads)
            {
                UniFiBaseBiquad newBqd = new UniFiBaseBiquad(bqd);
                biquads.Add(newBqd);
                if (local_gain != 1.0)
                {
                    newBqd.ApplyGain(local_gain);
                    // Resetting to 1.0 after the first section keeps the gain from being applied
                    // again to later sections.
                    local_gain = 1.0;
                }
            }
        }

        public UniFiBaseChanEq(ChanEq eq, double gain)
        {
            double local_gain = eq.gain * gain;

            this.biquads = new List<UniFiBaseBiquad>(eq.biquads.Count);
            foreach (Biquad bqd in eq.biquads)
            {
                UniFiBaseBiquad newBqd = new UniFiBaseBiquad(bqd);
                biquads.Add(newBqd);
                if (local_gain != 1.0)
                {
                    newBqd.ApplyGain(local_gain);
                    local_gain = 1.0;
                }
            }
        }

        public UniFiBaseChanEq(int biqCount, double gain)
        {
            this.biquads = new List<UniFiBaseBiquad>(biqCount);
            for (; biqCount > 0; --biqCount)
            {
                UniFiBaseBiquad newBqd = new UniFiBaseBiquad();
                biquads.Add(newBqd);
                // A gain of exactly 1.0 leaves every default section untouched.
                if (gain != 1.0)
                {
                    newBqd.ApplyGain(gain);
                    gain = 1.0;
                }
            }
        }

        public UniFiBaseChanEq(int biqCount)
        {
            this.biquads = new List<UniFiBaseBiquad>(biqCount);
            for (; biqCount > 0; --biqCount)
            {
                // Sections are default-constructed, and no gain is applied.
                biquads.Add(new UniFiBaseBiquad());
            }
        }
        public List<UniFiBaseBiquad> biquads;
    }
}
