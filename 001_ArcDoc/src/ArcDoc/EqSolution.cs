/*
 * Holds equalizer solutions keyed by profile, speaker and frequency in the nested data dictionary
 * and indexer inherited from SystemEq, and adds copying and XML persistence. ReadXml consumes the
 * caller's Solution element and stores each Data entry through the indexer. WriteXml writes one
 * Data element per stored entry and leaves the enclosing element to the caller. Both directions
 * hand the profile, speaker, frequency and ChanEq encodings to the same Processor, so the two
 * sides must agree for a saved file to load again.
 */
using System;
using System.Collections.Generic;
using ProcessorLib;
using System.Xml;

namespace ArcDoc
{
    public class EqSolution : SystemEq
    {
        /// <summary>
        /// Starts at CUR_VERSION and is carried into clones; ReadXml leaves it unchanged.
        /// </summary>
        int version = CUR_VERSION;

        public EqSolution()
            : base()
        {
        }

        /// <summary>
        /// Get forked EqSolution object
        /// </summary>
        /// <returns>forked EqSolution object</returns>
        public override object CloneAsObject()
        {
            return Clone();
        }

        /// <summary>
        /// Get forked EqSolution object
        /// </summary>
        /// <returns>forked EqSolution object</returns>
        public new EqSolution Clone()
        {
            EqSolution value = new EqSolution();
            // The copy gets data through Helper.CloneSimpleDictionary instead of being handed this
            // object's dictionary, and keeps the same version.
            value.data = Helper.CloneSimpleDictionary(data);
            value.version = version;
            return value;
        }

        public virtual void ReadXml(XmlReader reader, Processor proc)
        {
            // The starting depth lets the loop stop once the reader has climbed out of the
            // Solution element, and lets the final check tell Solution's own end tag from its
            // parent's.
            int startDepth = reader.Depth;

            reader.ReadStartElement();

            // After ReadStartElement, an empty Solution element leaves the reader off any element,
            // so the loop is skipped and data stays as it was.
            if (reader.NodeType == XmlNodeType.Element) do
            {
                if (startDepth > reader.Depth)
                    break;
                if (reader.Name.Equals("Data"))
                {
                    int innerStartDepth = reader.Depth;

                    // The dictionary is only created on the first Data entry, so a file with no
                    // entries leaves a null data, which WriteXml then skips.
                    if (data == null)
                        data = new Dictionary<Profile, Dictionary<Speaker, Dictionary<Frequency, ChanEq>>>();

                    // read profile, speaker and frequency tags
                    Profile p = proc.ReadXmlProfile(reader);
                    Speaker s = proc.ReadXmlSpeaker(reader);
                    Frequency f = proc.ReadXmlFrequency(reader);

                    // The profile, speaker and frequency are read from the Data start tag before
                    // this call enters its content, where Info must be the first child.
                    reader.ReadStartElement();

                    if (!reader.Name.Equals("Info"))
                        throw new XmlException("Unexpected element: " + reader.Name);
                    ChanEq c = proc.ReadXmlChanEq(reader);
                    this[p, s, f] = c;

                    // Closes Data only on an end tag at Data's own depth. For example, with
                    // Solution at depth 1 and Data at 2, Data's end tag (depth 2) is consumed,
                    // while Solution's end tag (depth 1) is left for the check after the loop.
                    if (reader.NodeType == XmlNodeType.EndElement && innerStartDepth <= reader.Depth)
                        reader.ReadEndElement();
                }
                else
                {
                    throw new XmlException("Unexpected element: " + reader.Name);
                }

            } while (reader.NodeType == XmlNodeType.Element);

            if (reader.NodeType == XmlNodeType.EndElement && startDepth <= reader.Depth)
                reader.ReadEndElement();
        }
        /// <summary>
        /// The mirror of ReadXml, into the Solution element the caller opened and closes: one Data
        /// per profile, speaker and sample rate, holding its ChanEq in an Info element.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer, Processor proc)
        {
            if (data != null)
                foreach (KeyValuePair<Profile, Dictionary<Speaker, Dictionary<Frequency, ChanEq>>> byP in data)
                    foreach (KeyValuePair<Speaker, Dictionary<Frequency, ChanEq>> byS in byP.Value)
                        foreach (KeyValuePair<Frequency, ChanEq> kvp in byS.Value)
                        {
                            writer.WriteStartElement("Data");
                            proc.WriteXmlProfile(writer, byP.Key);
                            proc.WriteXmlSpeaker(writer, byS.Key);
                            proc.WriteXmlFrequency(writer, kvp.Key);
                            writer.WriteStartElement("Info");
                            proc.WriteXmlChanEq(writer, kvp.Value);
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                        }
        }

        /// <summary>
        /// New and cloned objects are stamped with this format version.
        /// </summary>
        private static int CUR_VERSION = 1;
    }
}
