/*
 * Expands a set of speaker flags into per-position measurement entries and encodes biquads as
 * coefficient words. FromUniFiBaseMeasInfo turns a UniFiBaseMeasInfo into UniFiBaseSpeakerMeasInfo
 * entries, each of which builds its sweep start and stop commands when it is constructed.
 * UniFiBaseBiquad holds one filter, can be scaled by a gain, and packs itself into six 32-bit
 * words with a shared numerator exponent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security;

using ProcessorLib;

namespace UniFiBasePrivate
{
    class UniFiBaseMeasInfo
    {
        /// <summary>
        /// Set to 5 by the constructor; each true flag adds one entry per position.
        /// </summary>
        public UInt32 numberOfPositions;
        public Boolean hasSub;
        public Boolean left;
        public Boolean right;
        public Boolean uh4f;

        public UniFiBaseMeasInfo(
            [MarshalAs(UnmanagedType.U1)]Boolean hasSub,
            [MarshalAs(UnmanagedType.U1)]Boolean left,
            [MarshalAs(UnmanagedType.U1)]Boolean right,
            [MarshalAs(UnmanagedType.U1)]Boolean uh4f)
        {
            numberOfPositions = 5;
            this.hasSub = hasSub;
            this.left = left;
            this.right = right;
            this.uh4f = uh4f;
        }
    }

    partial class UniFiBaseSpeakerMeasInfo : MeasurementInfo
    {
        List<Command> start;
        List<Command> stop;
        UInt32 posn;
        BasicSpeaker spkr;
        BasicProfile profile;

        /// <summary>
        /// The start commands begin the sweep for spkr and the stop commands end it.
        /// </summary>
        public UniFiBaseSpeakerMeasInfo(BasicSpeaker spkr, BasicProfile profile, UInt32 posn)
        {
            // Built once here; getStart and getStop return these same list objects on every call,
            // and a null spkr leaves start null.
            this.start = getArcChirpCommand(spkr);
            this.stop = getStopArcChirpCommand();
            this.posn = posn;
            this.spkr = spkr;
            this.profile = profile;
        }

        public override List<Command> getStart()
        {
            return start;
        }

        public override List<Command> getStop()
        {
            return stop;
        }

        public override UInt32 getListenerPosition()
        {
            return posn;
        }

        public override Speaker getSpeaker()
        {
            return spkr;
        }

        public override Profile getProfile()
        {
            return profile;
        }

        /// <summary>
        /// Produces a list of UniFiBaseSpeakerMeasInfo objects based
        /// on the UniFiBaseMeasInfo object's contents.
        /// </summary>
        public static List<MeasurementInfo> FromUniFiBaseMeasInfo(UniFiBaseMeasInfo info, ref List<Command> setupCommands)
        {
            List<MeasurementInfo> list;
            list = new List<MeasurementInfo>();
            // Positions form the outer loop and speakers follow in left, right, sub, uh4f order,
            // so left and sub give FrontLeft 0, Subwoofer 0, FrontLeft 1 and so on, ten entries,
            // all in Config1.
            for (UInt32 posn = 0; posn < info.numberOfPositions; ++posn)
            {
                if (info.left)
                {
                    list.Add(new UniFiBaseSpeakerMeasInfo(
                        BasicSpeaker.FrontLeft,
                        BasicProfile.Config1,
                        posn));
                }

                if (info.right)
                {
                    list.Add(new UniFiBaseSpeakerMeasInfo(
                        BasicSpeaker.FrontRight,
                        BasicProfile.Config1,
                        posn));
                }

                if (info.hasSub)
                {
                    list.Add(new UniFiBaseSpeakerMeasInfo(
                        BasicSpeaker.Subwoofer,
                        BasicProfile.Config1,
                        posn));
                }

                if (info.uh4f)
                {
                    list.Add(new UniFiBaseSpeakerMeasInfo(
                        BasicSpeaker.UltraHybrid,
                        BasicProfile.Config1,
                        posn));
                }

            } // end for

            // Whatever the caller passed is replaced by an empty list.
            setupCommands = new List<Command>();

            return list;
        } // end FromUniFiBaseMeasInfo

        public static List<Command> getStopArcChirpCommand()
        {
            List<Command> cmdList = new List<Command>();

            cmdList.Add(new CommandHelper("ARCCRP0", "ARCCRP?", "Stopping the ARC sweep"));
            return cmdList;
        }
        /// <summary>
        /// FrontLeft maps to 1, FrontRight to 2 and Subwoofer to 3, and UltraHybrid reuses 1; any
        /// other BasicSpeaker gives an empty list, and null or a non-BasicSpeaker gives null.
        /// </summary>
        public static List<Command> getArcChirpCommand(Speaker s)
        {
            BasicSpeaker bs = s as BasicSpeaker;
            if (bs != null)
            {
                List<Command> cmdList = new List<Command>();

                if (bs == BasicSpeaker.FrontLeft)
                {
                    cmdList.Add(new CommandHelper("ARCCRP1", "ARCCRP?", FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", bs.Name)));
                }
                else if (bs == BasicSpeaker.FrontRight)
                {
                    cmdList.Add(new CommandHelper("ARCCRP2", "ARCCRP?", FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", bs.Name)));
                }
                else if (bs == BasicSpeaker.Subwoofer)
                {
                    cmdList.Add(new CommandHelper("ARCCRP3", "ARCCRP?", FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", bs.Name)));
                }
                else if (bs == BasicSpeaker.UltraHybrid)
                {
                    cmdList.Add(new CommandHelper("ARCCRP1", "ARCCRP?", "Starting the ARC sweep"));
                }
                return cmdList;
            }
            return null; // failure
        }
    }

    class UniFiBaseMeasurementContext : MeasurementContext
    {
        /// <summary>
        /// Holds no state, so a new instance is a full copy.
        /// </summary>
        public override object Clone()
        {
            return new UniFiBaseMeasurementContext();
        }

    } // end UniFiBaseMeasurementContext

    class UniFiBaseBiquad
    {
        double a0;
        double a1;
        double a2;
        double b1;
        double b2;

        /// <summary>
        /// Number of values returned by GetCoeffs.
        /// </summary>
        public static int CoefficientCount = 6;

        /// <summary>
        /// Word order: three numerator fractions, the exponent word, then two feedback fractions,
        /// each scaled by 0x7fffffff.
        /// </summary>
        public UInt32[] GetCoeffs()
        {
            UInt32[] coeffs = new UInt32[CoefficientCount];

            int shift = 0;
            double maxVal = System.Math.Max(System.Math.Max(System.Math.Abs(a0), System.Math.Abs(a1)), System.Math.Abs(a2));

            // From 2 upward the shift is zero or negative: maxVal = 3 gives log2(1.5), about 0.58,
            // a ceiling of 1, shift -1 and scale 4, so 3 becomes 0.75. Between 1 and 2, shift
            // stays 0 and scale is 2.
            if (maxVal >= 2.0)
            {
                shift = (int)-System.Math.Ceiling(System.Math.Log(maxVal * 0.5) / System.Math.Log(2.0));
            }
            else if (maxVal < 1.0 && maxVal > 0.0)
            {
                // For maxVal below 1 the shift is positive, so coefficients scale up for
                // precision; maxVal = 0.3 gives shift 2 and scale 0.5. An all-zero numerator has
                // no log and keeps shift 0.
                shift = (int)System.Math.Floor(-(System.Math.Log(maxVal * 0.5) / System.Math.Log(2.0)));
            }
            double scale = System.Math.Pow(2.0, 1 - shift);

            // Going through Int32 keeps the two's-complement bits, so -0.5 gives -1073741823,
            // stored as 0xC0000001.
            coeffs[0] = (UInt32)(Int32)((a0 / scale) * 0x7fffffff);
            coeffs[1] = (UInt32)(Int32)((a1 / scale) * 0x7fffffff);
            coeffs[2] = (UInt32)(Int32)((a2 / scale) * 0x7fffffff);

            // Stores the negated shift: a shift of -1 is stored as 1, and a shift of 2 as
            // 0xFFFFFFFE.
            coeffs[3] = (UInt32)(-shift);
            // Feedback terms are negated and halved so that magnitudes up to 2 fit; b1 = -1.8 is
            // stored as 0.9 of full scale.
            coeffs[4] = (UInt32)(Int32)((b1 * -0.5) * 0x7fffffff);
            coeffs[5] = (UInt32)(Int32)((b2 * -0.5) * 0x7fffffff);

            return coeffs;
        }

        public UniFiBaseBiquad(ProcessorLib.Biquad b)
        {
            this.a0 = b.A0;
            this.a1 = b.A1;
            this.a2 = b.A2;
            this.b1 = b.B1;
            this.b2 = b.B2;
        }

        /// <summary>
        /// A pure gain stage: only a0 is set.
        /// </summary>
        public UniFiBaseBiquad(double gain)
        {
            this.a0 = gain;
            this.a1 = 0.0;
            this.a2 = 0.0;
            this.b1 = 0.0;
            this.b2 = 0.0;
        }

        public UniFiBaseBiquad()
        {
            this.a0 = 1.0;
            this.a1 = 0.0;
            this.a2 = 0.0;
            this.b1 = 0.0;
            this.b2 = 0.0;
        }

        /// <summary>
        /// Scales only the numerator, so the feedback terms stay as they are and the whole response
        /// is multiplied by gain.
        /// </summary>
        public void ApplyGain(double gain)
        {
            this.a0 *= gain;
            this.a1 *= gain;
            this.a2 *= gain;
        }
    }

}
