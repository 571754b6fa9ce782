/*
 * Writes and reads processor data as short XML attributes, with profile, frequency, speaker and
 * combination each stored as one attribute. Measurement info adds a readable description and a
 * position. Reading it rebuilds a base_measurement_info whose start and stop commands come from
 * the processor's chirp commands. Measurement contexts carry no data: nothing is written, and
 * reading only steps over the element.
 */
using System.Collections.Generic;
using System.Xml;

namespace ProcessorLib {
	internal abstract class base_profile : Processor {
		public override Profile ReadXmlProfile(XmlReader reader) {
			return ProcessorHelpers.ReadBasicProfile(reader, "nP");
		}

		public override void WriteXmlProfile(XmlWriter writer, Profile p) {
			writer.WriteAttributeString("nP", p.Name);
		}

		public override Frequency ReadXmlFrequency(XmlReader reader) {
			return ProcessorHelpers.ReadBasicFrequency(reader, "F");
		}

		public override void WriteXmlFrequency(XmlWriter writer, Frequency p) {
			writer.WriteAttributeString("F", XmlConvert.ToString(p.Hertz));
		}

		public override Speaker ReadXmlSpeaker(XmlReader reader) {
			return ProcessorHelpers.ReadBasicSpeaker(reader, "nS");
		}

		public override void WriteXmlSpeaker(XmlWriter writer, Speaker p) {
			writer.WriteAttributeString("nS", p.Name);
		}

		public override SpeakerCombination ReadXmlSpeakerCombination(XmlReader reader) {
			return ProcessorHelpers.ReadBasicSpeakerCombination(reader, "nC");
		}

		public override void WriteXmlSpeakerCombination(XmlWriter writer, SpeakerCombination p) {
			writer.WriteAttributeString("nC", p.Name);
		}

		public override MeasurementInfo ReadXmlMeasurementInfo(XmlReader reader) {
			return ReadXmlMeasurementInfo(this, reader);
		}

		public override void WriteXmlMeasurementInfo(XmlWriter writer, MeasurementInfo p) {
			WriteXmlMeasurementInfo(this, writer, p);
		}

		// Shared with the STR models, which measure with base_measurement_info too.
		internal static MeasurementInfo ReadXmlMeasurementInfo(Processor proc, XmlReader reader) {
			uint pos = 0;
			if (reader.GetAttribute("Pos") != null) ProcessorHelpers.ReadUInt32Attribute(reader, "Pos", ref pos);
			BasicProfile profile = (BasicProfile)proc.ReadXmlProfile(reader);
			BasicSpeaker spkr = (BasicSpeaker)proc.ReadXmlSpeaker(reader);
			return new base_measurement_info(proc, spkr, profile, pos);
		}

		/// <summary>
		/// Desc shows the position counted from one, so stored position 0 gives "Position #1",
		/// while Pos keeps the zero-based value; the reader ignores Desc.
		/// </summary>
		internal static void WriteXmlMeasurementInfo(Processor proc, XmlWriter writer, MeasurementInfo p) {
			base_measurement_info info = (base_measurement_info)p;
			uint displayPos = info.getListenerPosition() + 1u;
			writer.WriteAttributeString("Desc", "Position #" + displayPos.ToString() + " " + info.getProfile().ToString() + " " + info.getSpeaker().ToString());
			writer.WriteAttributeString("Pos", XmlConvert.ToString(info.getListenerPosition()));
			proc.WriteXmlProfile(writer, info.getProfile());
			proc.WriteXmlSpeaker(writer, info.getSpeaker());
		}

		public override MeasurementContext ReadXmlMeasurementContext(XmlReader reader) {
			int depth = reader.Depth;
			reader.ReadStartElement();
			// After ReadStartElement, an end tag at the same depth closes this element and is
			// consumed. For a self-closing element the next end tag belongs to the parent, sits
			// shallower, and is left alone.
			if (reader.NodeType == XmlNodeType.EndElement && depth <= reader.Depth) {
				reader.ReadEndElement();
			}
			return new base_measurement_context();
		}

		public override void WriteXmlMeasurementContext(XmlWriter writer, MeasurementContext eq) {
			// Only the cast runs, so nothing is written; a context of another type throws
			// InvalidCastException.
			base_measurement_context context = (base_measurement_context)eq;
		}
	}

	internal partial class base_measurement_info : MeasurementInfo {
		/// <summary>
		/// Built once per instance and returned by reference from getStart and getStop.
		/// </summary>
		private List<Command> start;
		private List<Command> stop;
		private uint posn;
		private BasicSpeaker spkr;
		private Profile profile;

		/// <summary>
		/// The measurement sweeps the processor's chirp for the speaker and stops it afterwards.
		/// </summary>
		public base_measurement_info(Processor proc, BasicSpeaker spkr, Profile profile, uint posn) {
			this.start = proc.getArcChirpCommand(spkr);
			this.stop = proc.getStopArcChirpCommand();
			this.posn = posn;
			this.spkr = spkr;
			this.profile = profile;
		}

		public override List<Command> getStart() {
			return start;
		}

		public override List<Command> getStop() {
			return stop;
		}

		public override uint getListenerPosition() {
			return posn;
		}

		public override Speaker getSpeaker() {
			return spkr;
		}

		public override Profile getProfile() {
			return profile;
		}
	}

	internal class base_measurement_context : MeasurementContext {
		public override object Clone() {
			return new base_measurement_context();
		}
	}
}
