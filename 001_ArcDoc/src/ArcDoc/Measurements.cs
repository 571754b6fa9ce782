/*
 * Loads and saves a BaseMeasurements set as XML: the raw curve for each MeasurementInfo,
 * per-profile speaker level trims, per-profile reference levels and their offsets, the measurement
 * context, and the date. ReadXml checks the Version attribute and reads the date. It then
 * dispatches on each child element's name, writing trims, levels and offsets straight into the
 * base class while it gathers curves in a local dictionary that replaces the stored one only at
 * the end. WriteXml emits the same element names in a fixed order, with the Processor encoding
 * profiles, speakers, measurement info and context in both directions.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using ProcessorLib;

namespace ArcDoc
{
    public class Measurements : BaseMeasurements
    {
        /// <summary>
        /// Holds the Version read from the file; ReadXml uses it to pick the parser for every Val
        /// attribute.
        /// </summary>
        int version = CUR_VERSION;

        public Measurements() : base() { }

        public virtual void ReadXml(XmlReader reader, Processor proc)
        {
            int startDepth = reader.Depth;

            // The version is stored before anything else is read, because the Val parsing further
            // down depends on it; files newer than CUR_VERSION are refused.
            int v = Helper.ReadAttributeInt(reader, "Version");
            version = v;
            if (v > CUR_VERSION)
                throw new XmlException("Unrecognized file version");

            // The date falls back to the current time when the attribute is absent or cannot be
            // parsed.
            DateTime t = DateTime.Now;
            string dateText = null;
            if (Helper.TryReadAttributeString(reader, "MeasurementDate", ref dateText))
            {
                DateTime.TryParse(dateText, out t);
                // A failed TryParse leaves t at default(DateTime), which is what this tests for.
                // Text written without a zone parses as Unspecified, and ToLocalTime treats
                // Unspecified as UTC, which matches the UTC text that WriteXml writes.
                if (t == new DateTime())
                    t = DateTime.Now;
                else
                    t = t.ToLocalTime();
            }

            measurementDate = t;

            reader.ReadStartElement();

            // Curves go into a local dictionary and replace originalSpeakerMeasurements only after
            // the whole element has been read. A failure midway keeps the old curves, but trims
            // and levels that were already read stay applied.
            Dictionary<MeasurementInfo, MeasurementCurve> results = new Dictionary<MeasurementInfo, MeasurementCurve>();
            if (reader.NodeType == XmlNodeType.Element) do
            {
                if (startDepth > reader.Depth)
                    break;
                if (reader.Name.Equals("Original"))
                {
                    // The MeasurementInfo comes from the Original start tag. Helper.ReadXml must
                    // consume the whole Curve child so that the next ReadEndElement closes
                    // Original.
                    MeasurementInfo i = proc.ReadXmlMeasurementInfo(reader);
                    reader.ReadStartElement();
                    MeasurementCurve c = new MeasurementCurve();
                    Helper.ReadXml(c, reader);
                    reader.ReadEndElement();
                    // A MeasurementInfo that appears twice makes Add throw, which aborts the load.
                    results.Add(i, c);
                }
                else if (reader.Name.Equals("LevelTrim"))
                {
                    int innerStartDepth = reader.Depth;

                    Profile p = proc.ReadXmlProfile(reader);
                    Speaker s = proc.ReadXmlSpeaker(reader);

                    double relLevel;
                    // The Val parser is chosen by the version read from the file, not by
                    // CUR_VERSION.
                    if (version <= 2)
                        relLevel = Helper.ReadAttributeDoubleV1(reader, "Val");
                    else
                        relLevel = Helper.ReadAttributeDouble(reader, "Val");

                    // For a self-closing LevelTrim, ReadStartElement consumes the whole element.
                    // The depth test then stops the parent's end tag from being mistaken for
                    // LevelTrim's own.
                    reader.ReadStartElement();

                    if (reader.NodeType == XmlNodeType.EndElement && innerStartDepth <= reader.Depth)
                        reader.ReadEndElement();

                    // The indexer creates the profile's inner dictionary on demand, and a speaker
                    // that appears again overwrites the earlier trim.
                    this[p, s] = relLevel;
                }
                else if (reader.Name.Equals("RefLevel"))
                {
                    int innerStartDepth = reader.Depth;

                    Profile p = proc.ReadXmlProfile(reader);
                    double level;
                    if (version <= 2)
                        level = Helper.ReadAttributeDoubleV1(reader, "Val");
                    else
                        level = Helper.ReadAttributeDouble(reader, "Val");

                    reader.ReadStartElement();

                    if (reader.NodeType == XmlNodeType.EndElement && innerStartDepth <= reader.Depth)
                        reader.ReadEndElement();
                    // This adds or overwrites, so when a profile appears more than once the last
                    // RefLevel wins.
                    set_RefLevel(p, level);
                }
                else if (reader.Name.Equals("RefLevelOffset"))
                {
                    int innerStartDepth = reader.Depth;

                    Profile p = proc.ReadXmlProfile(reader);
                    double levelOffset;
                    if (version <= 2)
                        levelOffset = Helper.ReadAttributeDoubleV1(reader, "Val");
                    else
                        levelOffset = Helper.ReadAttributeDouble(reader, "Val");

                    reader.ReadStartElement();

                    if (reader.NodeType == XmlNodeType.EndElement && innerStartDepth <= reader.Depth)
                        reader.ReadEndElement();
                    // The same add-or-overwrite rule as RefLevel: the last offset read for a
                    // profile is kept.
                    set_RefLevelOffset(p, levelOffset);
                }
                else if (reader.Name.Equals("Context"))
                {
                    // ReadXmlMeasurementContext is expected to consume the whole Context element,
                    // start tag included.
                    Context = proc.ReadXmlMeasurementContext(reader);
                }
                else
                    throw new XmlException("Unexpected element: " + reader.Name);
            } while (reader.NodeType == XmlNodeType.Element);
            reader.ReadEndElement();

            originalSpeakerMeasurements = results;
        }

        /// <summary>
        /// The mirror of ReadXml, into the Measurements element the caller opened and closes: the
        /// date (UTC, no zone, as ReadXml takes it), one Original per measurement holding its curve,
        /// the level trims, reference levels and their offsets, and the context.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer, Processor proc)
        {
            // The Version written is always CUR_VERSION, not the one read, so a file that is
            // loaded and saved again is stamped with the current version.
            writer.WriteAttributeString("Version", CUR_VERSION.ToString());
            // The "s" format with the invariant culture gives a sortable, zone-less text of the
            // UTC time, which ReadXml turns back into local time.
            writer.WriteAttributeString("MeasurementDate", measurementDate.ToUniversalTime().ToString("s", System.Globalization.CultureInfo.InvariantCulture));

            if (originalSpeakerMeasurements != null)
                foreach (KeyValuePair<MeasurementInfo, MeasurementCurve> kvp in originalSpeakerMeasurements)
                {
                    writer.WriteStartElement("Original");
                    proc.WriteXmlMeasurementInfo(writer, kvp.Key);
                    writer.WriteStartElement("Curve");
                    Module1.WriteXml(kvp.Value, writer);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

            if (spkrLevels != null)
                foreach (KeyValuePair<Profile, Dictionary<Speaker, double>> byP in spkrLevels)
                    foreach (KeyValuePair<Speaker, double> kvp in byP.Value)
                    {
                        writer.WriteStartElement("LevelTrim");
                        proc.WriteXmlProfile(writer, byP.Key);
                        proc.WriteXmlSpeaker(writer, kvp.Key);
                        // XmlConvert formats the double independently of the current culture, so
                        // the decimal separator is always a dot.
                        writer.WriteAttributeString("Val", XmlConvert.ToString(kvp.Value));
                        writer.WriteEndElement();
                    }

            if (refLevel != null)
                foreach (KeyValuePair<Profile, double> kvp in refLevel)
                {
                    writer.WriteStartElement("RefLevel");
                    proc.WriteXmlProfile(writer, kvp.Key);
                    writer.WriteAttributeString("Val", XmlConvert.ToString(kvp.Value));
                    writer.WriteEndElement();
                }

            if (refLevelOffset != null)
                foreach (KeyValuePair<Profile, double> kvp in refLevelOffset)
                {
                    writer.WriteStartElement("RefLevelOffset");
                    proc.WriteXmlProfile(writer, kvp.Key);
                    writer.WriteAttributeString("Val", XmlConvert.ToString(kvp.Value));
                    writer.WriteEndElement();
                }

            // Without a context the element is omitted, and ReadXml then leaves Context unchanged.
            if (context != null)
            {
                writer.WriteStartElement("Context");
                proc.WriteXmlMeasurementContext(writer, context);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// ReadXml refuses any file whose Version is higher than this.
        /// </summary>
        private static int CUR_VERSION = 2;
    }
}
