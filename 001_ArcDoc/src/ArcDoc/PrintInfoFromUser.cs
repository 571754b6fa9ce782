/*
 * Saves and loads the user-entered print details (owner, calibrator and notes) as attributes of a
 * single element, together with a Version attribute. ReadXml refuses versions above CUR_VERSION
 * and consumes the element. WriteXml adds attributes only, to an element the caller opened.
 */
using System;
using System.Xml;
using ProcessorLib;

namespace ArcDoc
{
    public class PrintInfoFromUser : PrintInformation
    {
        int version = CUR_VERSION;

        public PrintInfoFromUser() : base() { }

        public virtual void ReadXml(XmlReader reader, Processor proc)
        {
            int startDepth = reader.Depth;

            int v = Helper.ReadAttributeInt(reader, "Version");
            version = v;
            if (v > CUR_VERSION)
                throw new XmlException("Unrecognized file version");

            // If a read value comes back null, the base class setters store an empty string in its
            // place.
            SystemOwner = Helper.ReadAttributeString(reader, "SystemOwner");
            SystemCalibrator = Helper.ReadAttributeString(reader, "SystemCalibrator");
            Notes = Helper.ReadAttributeString(reader, "Notes");

            // The element normally has no content, so ReadStartElement consumes it whole. The
            // depth test closes a non-empty element only at its own end tag, never at its
            // parent's.
            reader.ReadStartElement();

            if (reader.NodeType == XmlNodeType.EndElement && startDepth <= reader.Depth)
                reader.ReadEndElement();
        }

        public virtual void WriteXml(XmlWriter writer, Processor proc)
        {
            writer.WriteAttributeString("Version", CUR_VERSION.ToString());
            writer.WriteAttributeString("SystemOwner", SystemOwner);
            writer.WriteAttributeString("SystemCalibrator", SystemCalibrator);
            writer.WriteAttributeString("Notes", Notes);
        }

        private static int CUR_VERSION = 1;
    }
}
