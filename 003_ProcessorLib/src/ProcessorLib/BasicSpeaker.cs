/*
 * Defines the fixed set of speaker instances, each built once in the static constructor with a
 * display name, a side name, a color, a combination, an option config and a sensitivity range;
 * Lookup turns a stored name back into the shared instance. PriveRelBiquad and PriveRelChanEq turn
 * a ChanEq into five-coefficient fixed-point biquads, with the overall gain folded into the
 * numerators. The PriveRel classes build per-position measurement entries for the left woofer and,
 * when paired, the right woofer, each carrying the start and stop sweep commands for its unit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;

namespace ProcessorLib {
	internal partial class BasicSpeaker : Speaker {
		private ExtraOptConfig cnfg;
		private BasicSpeakerCombination combination;
		private string name;
		private string subName;
		private Color color;
		/// <summary>
		/// Returned through SensitivityRange. The short constructor leaves both at 0; the sub
		/// entries use 30 to 120, the two woofers 200 to 400, and UltraHybrid 100 to 300.
		/// </summary>
		private double sensMin;
		private double sensMax;
		/// <summary>
		/// Shared instances set up by the static constructor; code compares speakers by these
		/// references, since Equals is reference identity.
		/// </summary>
		public static BasicSpeaker FrontLeft;
		public static BasicSpeaker Center;
		public static BasicSpeaker FrontRight;
		public static BasicSpeaker SurroundRight;
		public static BasicSpeaker BackRight;
		public static BasicSpeaker BackLeft;
		public static BasicSpeaker SurroundLeft;
		public static BasicSpeaker Subwoofer;
		public static BasicSpeaker Subwoofer1;
		public static BasicSpeaker Subwoofer2;
		public static BasicSpeaker SubwooferL;
		public static BasicSpeaker SubwooferR;
		public static BasicSpeaker LeftWoofer;
		public static BasicSpeaker RightWoofer;
		public static BasicSpeaker UltraHybrid;
		public static BasicSpeaker Height1Left;
		public static BasicSpeaker Height1Right;
		public static BasicSpeaker Height2Left;
		public static BasicSpeaker Height2Right;
		public static BasicSpeaker FrontLeftSub;
		public static BasicSpeaker FrontLeftSub1;
		public static BasicSpeaker FrontLeftSub2;
		public static BasicSpeaker FrontRightSub;
		public static BasicSpeaker FrontRightSub1;
		public static BasicSpeaker FrontRightSub2;

		/// <summary>
		/// Plain entries: ExtraOptConfig.Speaker and a sensitivity range of 0 to 0.
		/// </summary>
		protected BasicSpeaker(BasicSpeakerCombination combination, string name, string subName, Color color)
			: this(combination, name, subName, color, ExtraOptConfig.Speaker, 0.0, 0.0) {
		}

		protected BasicSpeaker(BasicSpeakerCombination combination, string name, string subName, Color color, ExtraOptConfig cnfg, double sensMin, double sensMax) {
			this.combination = combination;
			this.name = name;
			this.subName = subName;
			this.color = color;
			this.cnfg = cnfg;
			this.sensMin = sensMin;
			this.sensMax = sensMax;
		}

		static BasicSpeaker() {
			FrontLeft = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Fronts, "Front Left", "Left", Color.Blue);
			Center = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Center, "Center", "Center", Color.Green);
			FrontRight = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Fronts, "Front Right", "Right", Color.Red);
			SurroundLeft = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Surrounds, "Surround Left", "Left", Color.Cyan);
			SurroundRight = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Surrounds, "Surround Right", "Right", Color.IndianRed);
			BackLeft = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Backs, "Back Left", "Left", Color.DarkBlue);
			BackRight = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Backs, "Back Right", "Right", Color.DarkRed);
			Subwoofer = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Subwoofer, "Subwoofer", "Subwoofer", Color.Brown, Speaker.ExtraOptConfig.Sub, 30.0, 120.0);
			Height1Left = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Heights1, "Height 1 Left", "Left", Color.Cyan);
			Height1Right = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Heights1, "Height 1 Right", "Right", Color.IndianRed);
			Height2Left = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Heights2, "Height 2 Left", "Left", Color.DarkBlue);
			Height2Right = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Heights2, "Height 2 Right", "Right", Color.DarkRed);
			LeftWoofer = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Subwoofer, "Left", "Left", Color.Blue, Speaker.ExtraOptConfig.PoweredWoofer, 200.0, 400.0);
			RightWoofer = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Subwoofer, "Right", "Right", Color.Red, Speaker.ExtraOptConfig.PoweredWoofer, 200.0, 400.0);
			Subwoofer1 = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Subwoofer1, "Subwoofer 1", "Subwoofer 1", Color.Blue, Speaker.ExtraOptConfig.Sub, 30.0, 120.0);
			Subwoofer2 = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Subwoofer2, "Subwoofer 2", "Subwoofer 2", Color.Red, Speaker.ExtraOptConfig.Sub, 30.0, 120.0);
			SubwooferL = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Subwoofer, "Subwoofer Left", "Subwoofer Left", Color.Blue, Speaker.ExtraOptConfig.Sub, 30.0, 120.0);
			SubwooferR = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Subwoofer, "Subwoofer Right", "Subwoofer Right", Color.Red, Speaker.ExtraOptConfig.Sub, 30.0, 120.0);
			// The front-plus-sub entries keep the Fronts combination while taking the Sub option
			// config and the sub sensitivity range.
			FrontLeftSub = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Fronts, "Front Left + Sub(s)", "Front Left + Sub(s)", Color.Blue, Speaker.ExtraOptConfig.Sub, 30.0, 120.0);
			FrontLeftSub1 = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Fronts, "Front Left + Sub 1/L", "Front Left + Sub 1/L", Color.Blue, Speaker.ExtraOptConfig.Sub, 30.0, 120.0);
			FrontLeftSub2 = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Fronts, "Front Left + Sub 2/R", "Front Left + Sub 2/R", Color.Blue, Speaker.ExtraOptConfig.Sub, 30.0, 120.0);
			FrontRightSub = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Fronts, "Front Right + Sub(s)", "Front Right + Sub(s)", Color.Blue, Speaker.ExtraOptConfig.Sub, 30.0, 120.0);
			FrontRightSub1 = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Fronts, "Front Right + Sub 1/L", "Front Right + Sub 1/L", Color.Blue, Speaker.ExtraOptConfig.Sub, 30.0, 120.0);
			FrontRightSub2 = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Fronts, "Front Right + Sub 2/R", "Front Right + Sub 2/R", Color.Blue, Speaker.ExtraOptConfig.Sub, 30.0, 120.0);
			UltraHybrid = new BasicSpeaker(ProcessorLib.BasicSpeakerCombination.Subwoofer, "Persona 9H", "Persona 9H", Color.Blue, Speaker.ExtraOptConfig.PoweredWoofer, 100.0, 300.0);
		}

		public override string Name {
			get { return name; }
		}

		public override string SubName {
			get { return subName; }
		}

		public override Color Color {
			get { return color; }
		}

		/// <summary>
		/// Taken from the combination, not from cnfg, so FrontLeftSub reports whatever Fronts
		/// reports even though its config is Sub.
		/// </summary>
		public override bool IsSub {
			get { return combination.IsSub; }
		}

		public override bool IsTraditionalMeasurement {
			get { return true; }
		}

		public override Speaker.ExtraOptConfig OptCnfg {
			get {
				return cnfg;
			}
		}

		/// <summary>
		/// Builds a new Tuple of (sensMin, sensMax) on each call.
		/// </summary>
		public override Tuple<double, double> SensitivityRange {
			get { return new Tuple<double, double>(sensMin, sensMax); }
		}

		public override SpeakerCombination Combination {
			get { return combination; }
		}

		/// <summary>
		/// Two speakers are equal only when they are the same shared instance.
		/// </summary>
		public override bool Equals(object obj) {
			return this == obj;
		}

		/// <summary>
		/// Compares case-sensitively against each instance's name in turn and returns the first
		/// match; all the names differ, so the order does not change the result. A null name throws
		/// NullReferenceException, and a name that matches none throws XmlException.
		/// </summary>
		public static BasicSpeaker Lookup(String name) {
			if (name.Equals(FrontLeft.name)) {
				return FrontLeft;
			} else if (name.Equals(Center.name)) {
				return Center;
			} else if (name.Equals(FrontRight.name)) {
				return FrontRight;
			} else if (name.Equals(SurroundRight.name)) {
				return SurroundRight;
			} else if (name.Equals(BackRight.name)) {
				return BackRight;
			} else if (name.Equals(BackLeft.name)) {
				return BackLeft;
			} else if (name.Equals(SurroundLeft.name)) {
				return SurroundLeft;
			} else if (name.Equals(Subwoofer.name)) {
				return Subwoofer;
			} else if (name.Equals(Height1Left.name)) {
				return Height1Left;
			} else if (name.Equals(Height1Right.name)) {
				return Height1Right;
			} else if (name.Equals(Height2Left.name)) {
				return Height2Left;
			} else if (name.Equals(Height2Right.name)) {
				return Height2Right;
			} else if (name.Equals(LeftWoofer.name)) {
				return LeftWoofer;
			} else if (name.Equals(RightWoofer.name)) {
				return RightWoofer;
			} else if (name.Equals(UltraHybrid.name)) {
				return UltraHybrid;
			}
			// handle the renamed item
			else if (name.Equals("Ultra Hybrid 4f")) {
				return UltraHybrid;
			} else if (name.Equals(Subwoofer1.name)) {
				return Subwoofer1;
			} else if (name.Equals(Subwoofer2.name)) {
				return Subwoofer2;
			} else if (name.Equals(SubwooferL.name)) {
				return SubwooferL;
			} else if (name.Equals(SubwooferR.name)) {
				return SubwooferR;
			} else if (name.Equals(FrontLeftSub.name)) {
				return FrontLeftSub;
			} else if (name.Equals(FrontLeftSub1.name)) {
				return FrontLeftSub1;
			} else if (name.Equals(FrontLeftSub2.name)) {
				return FrontLeftSub2;
			} else if (name.Equals(FrontRightSub.name)) {
				return FrontRightSub;
			} else if (name.Equals(FrontRightSub1.name)) {
				return FrontRightSub1;
			} else if (name.Equals(FrontRightSub2.name)) {
				return FrontRightSub2;
			}
			throw new System.Xml.XmlException("Invalid BasicSpeaker name");
		}
	}

	/// <summary>
	/// Holds one biquad as five doubles (A0, A1, A2, then B1 and B2 negated) and hands them out as
	/// 32-bit fixed-point words.
	/// </summary>
	internal class PriveRelBiquad {
		/// <summary>
		/// Sized from CoefficientCount when each instance is built; the constructors write five
		/// entries, so that static field must stay at least 5.
		/// </summary>
		public double[] coeffs = new double[CoefficientCount];

		public uint this[int indx] {
			get {
				// Scales to fixed point with 23 fractional bits; e.g. 0.5 becomes 0x400000. A
				// negative value wraps to two's complement through the cast to int.
				return (uint)(int)(coeffs[(indx)] * (1 << 23));
			}
		}

		/// <summary>
		/// Uses the same fixed-point conversion as the indexer for every entry. With 23 fractional
		/// bits a value must lie within about ±256 to fit the int cast; for example, -0.5 becomes
		/// 0xFFC00000.
		/// </summary>
		public uint[] GetCoeffs() {
			uint[] retval = new uint[CoefficientCount];
			for (int i = 0; i < CoefficientCount; ++i) {
				retval[i] = (uint)(int)(coeffs[i] * (1 << 23));
			}
			return retval;
		}
		public static int CoefficientCount = 5;


		public PriveRelBiquad(Biquad b) {
			coeffs[0] = b.A0;
			coeffs[1] = b.A1;
			coeffs[2] = b.A2;
			coeffs[3] = -b.B1;
			coeffs[4] = -b.B2;
		}

		/// <summary>
		/// A pure gain stage: only A0 is set, so the output is the input times gain.
		/// </summary>
		public PriveRelBiquad(double gain) {
			coeffs[0] = gain;
			coeffs[1] = 0;
			coeffs[2] = 0;
			coeffs[3] = 0;
			coeffs[4] = 0;
		}

		/// <summary>
		/// Unity biquad that passes input through unchanged; the identity chains of PriveRelChanEq
		/// are made of these.
		/// </summary>
		public PriveRelBiquad() {
			coeffs[0] = 1.0;
			coeffs[1] = 0.0;
			coeffs[2] = 0.0;
			coeffs[3] = 0.0;
			coeffs[4] = 0.0;
		}

		// Return the maximum magnitude of the numerator coefficients
		public double maximumNumeratorMagnitude() {
			return Math.Max(Math.Max(Math.Abs(coeffs[0]), Math.Abs(coeffs[1])), Math.Abs(coeffs[2]));
		}

		// Multiply the numerator coefficients by the parameter
		public void multiplyNumerator(double factor) {
			coeffs[0] *= factor;
			coeffs[1] *= factor;
			coeffs[2] *= factor;
		}
	}

	/// <summary>
	/// Converts a ChanEq into PriveRelBiquads and folds its overall gain into their numerators
	/// rather than keeping it separately.
	/// </summary>
	internal class PriveRelChanEq {
		public List<PriveRelBiquad> biquads;

		public PriveRelChanEq(ChanEq eq) {
			double remainingGain = eq.gain;
			biquads = new List<PriveRelBiquad>(eq.biquads.Count);
			foreach (Biquad biq in eq.biquads) {
				biquads.Add(new PriveRelBiquad(biq));
			}
			// Spread the gain over the numerators, starting with the last biquad
			for (int i = biquads.Count - 1; i >= 0; --i) {
				PriveRelBiquad biq = biquads[i];
				double factor = 15.9 / biq.maximumNumeratorMagnitude();
				if (factor > remainingGain) {
					factor = remainingGain;
					remainingGain /= remainingGain;
				} else {
					remainingGain /= factor;
				}
				biq.multiplyNumerator(factor);
				if (remainingGain <= 1.01) {
					break;
				}
			}
		}

		/// <summary>
		/// Builds biqCount unity biquads, the same chain as the one-argument constructor.
		/// </summary>
		public PriveRelChanEq(int biqCount, double gain) {
			biquads = new List<PriveRelBiquad>(biqCount);
			for (int i = 0; i < biqCount; ++i) {
				biquads.Add(new PriveRelBiquad());
			}
		}

		public PriveRelChanEq(int biqCount) {
			biquads = new List<PriveRelBiquad>(biqCount);
			for (int i = 0; i < biqCount; ++i) {
				biquads.Add(new PriveRelBiquad());
			}
		}
	}
}

namespace PriveRel {
	/// <summary>
	/// Holds only the count of listener positions, 5 by default, which FromPriveRelMeasInfo loops
	/// over.
	/// </summary>
	internal class PriveRelMeasInfo {
		public uint numberOfPositions = 5;
	}
	internal partial class PriveRelSpeakerMeasInfo : ProcessorLib.MeasurementInfo {
		/// <summary>
		/// Both lists are built once in the constructor and returned by reference from getStart and
		/// getStop.
		/// </summary>
		List<ProcessorLib.Command> start;
		List<ProcessorLib.Command> stop;
		uint posn;
		ProcessorLib.BasicSpeaker spkr;
		ProcessorLib.BasicProfile profile;

		/// <summary>
		/// The start commands begin the sweep for spkr and the stop commands end it, on both units
		/// when paired.
		/// </summary>
		public PriveRelSpeakerMeasInfo(bool pair, ProcessorLib.BasicSpeaker spkr, ProcessorLib.BasicProfile profile, uint posn) {
			this.start = getArcChirpCommand(pair, spkr);
			this.stop = getStopArcChirpCommand(pair);
			this.posn = posn;
			this.spkr = spkr;
			this.profile = profile;
		}

		public override List<ProcessorLib.Command> getStart() {
			return start;
		}

		public override List<ProcessorLib.Command> getStop() {
			return stop;
		}

		public override uint getListenerPosition() {
			return posn;
		}

		public override ProcessorLib.Speaker getSpeaker() {
			return spkr;
		}

		public override ProcessorLib.Profile getProfile() {
			return profile;
		}

		/// <summary>
		/// Builds the list position by position, LeftWoofer and then RightWoofer when paired, all
		/// with Config1, so 5 positions give 10 entries when paired and 5 when not. setupCommands
		/// is replaced with a new empty list in every case.
		/// </summary>
		public static List<ProcessorLib.MeasurementInfo> FromPriveRelMeasInfo(bool pair, PriveRelMeasInfo info, ref List<ProcessorLib.Command> setupCommands) {
			List<ProcessorLib.MeasurementInfo> retval = new List<ProcessorLib.MeasurementInfo>();
			for (uint i = 0; i < info.numberOfPositions; ++i) {
				retval.Add(new PriveRelSpeakerMeasInfo(pair, ProcessorLib.BasicSpeaker.LeftWoofer, ProcessorLib.BasicProfile.Config1, i));
				if (pair) {
					retval.Add(new PriveRelSpeakerMeasInfo(pair, ProcessorLib.BasicSpeaker.RightWoofer, ProcessorLib.BasicProfile.Config1, i));
				}
			}
			setupCommands = new List<ProcessorLib.Command>();
			return retval;
		}

		/// <summary>
		/// Stops the sweep on the unit without a prefix in every case, and also on the F1-prefixed
		/// one when paired, so one stop list covers both units.
		/// </summary>
		public static List<ProcessorLib.Command> getStopArcChirpCommand(bool pair) {
			List<ProcessorLib.Command> retval = new List<ProcessorLib.Command>();
			retval.Add(new ProcessorLib.CommandHelper("ARCCRP0", "ARCCRP?", "Stopping the ARC sweep"));
			if (pair) {
				retval.Add(new ProcessorLib.CommandHelper("F1ARCCRP0", "F1ARCCRP?", "Stopping the ARC sweep (Right)"));
			}
			return retval;
		}

		/// <summary>
		/// Returns null for a speaker that is not a BasicSpeaker. It returns an empty list for any
		/// BasicSpeaker other than LeftWoofer or, when paired, RightWoofer, so an unpaired
		/// RightWoofer gets no start command.
		/// </summary>
		public static List<ProcessorLib.Command> getArcChirpCommand(bool pair, ProcessorLib.Speaker s) {
			var spkr = s as ProcessorLib.BasicSpeaker;
			if (spkr != null) {
				List<ProcessorLib.Command> retval = new List<ProcessorLib.Command>();
				if (spkr == ProcessorLib.BasicSpeaker.LeftWoofer) {
					retval.Add(new ProcessorLib.CommandHelper("ARCCRP1", "ARCCRP?", ProcessorLib.FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", spkr.Name)));
				} else if (pair && spkr == ProcessorLib.BasicSpeaker.RightWoofer) {
					retval.Add(new ProcessorLib.CommandHelper("F1ARCCRP1", "F1ARCCRP?", ProcessorLib.FormatHelper.Format("Starting the ARC sweep for speaker '{0}'", spkr.Name)));
				}
				return retval;
			}
			return null;
		}
	}

	internal class PriveRelMeasurementContext : ProcessorLib.MeasurementContext {
		/// <summary>
		/// Holds no state, so a clone is just a new instance.
		/// </summary>
		public override object Clone() {
			return new PriveRelMeasurementContext();
		}
	}
}
