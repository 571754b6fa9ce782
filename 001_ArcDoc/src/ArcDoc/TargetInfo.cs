/*
 * Stores one TargetCustomizationInfo per profile in the dictionary inherited from BaseTargetInfo,
 * and persists it as XML through the Processor. ReadXml replaces the dictionary with a new one
 * filled from Cust elements, and WriteXml writes the entries back in dictionary order. CloneObject
 * is overridden, so cloning through ICloneable or CloneObject yields a TargetInfo.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using ProcessorLib;

namespace ArcDoc
{
    public class TargetInfo : BaseTargetInfo
    {
        int version;

        /// <summary>
        /// The base class ICloneable.Clone calls this virtual method, so cloning through the
        /// interface returns a TargetInfo.
        /// </summary>
        public override object CloneObject()
        {
            return Clone();
        }

        /// <summary>
        /// This hides the base Clone rather than overriding it: calling Clone through a
        /// BaseTargetInfo reference returns a plain BaseTargetInfo.
        /// </summary>
        public new TargetInfo Clone()
        {
            TargetInfo value = new TargetInfo();
            value.targetCustomizations = Helper.CloneSimpleDictionary<Profile, TargetCustomizationInfo>(targetCustomizations);
            value.version = version;
            return value;
        }

        public virtual void ReadXml(XmlReader reader, Processor proc)
        {
            int startDepth = reader.Depth;

            reader.ReadStartElement();

            // Replacing the dictionary before the first Cust drops any earlier entries. An empty
            // Targets element therefore leaves an empty dictionary, not a null one.
            targetCustomizations = new Dictionary<Profile, TargetCustomizationInfo>();

            if (reader.NodeType == XmlNodeType.Element) do
            {
                if (startDepth > reader.Depth)
                    break;
                if (reader.Name.Equals("Cust"))
                {
                    int innerStartDepth = reader.Depth;
                    // The profile is read from the Cust start tag before ReadStartElement moves
                    // the reader onto Info.
                    Profile p = proc.ReadXmlProfile(reader);
                    reader.ReadStartElement();

                    if (!reader.Name.Equals("Info"))
                        throw new XmlException("Unexpected element: " + reader.Name);
                    TargetCustomizationInfo customizations = proc.ReadXmlTargetCust(reader);

                    // After ReadXmlTargetCust, this closes Cust only when the reader stands on an
                    // end tag at Cust's own depth.
                    if (reader.NodeType == XmlNodeType.EndElement && innerStartDepth <= reader.Depth)
                        reader.ReadEndElement();
                    // A profile that appears twice makes Add throw, which stops the load partway
                    // through.
                    targetCustomizations.Add(p, customizations);

                    if (reader.NodeType == XmlNodeType.EndElement && innerStartDepth <= reader.Depth)
                        reader.ReadEndElement();
                }
                else
                    throw new XmlException("Unexpected element: " + reader.Name);
            } while (reader.NodeType == XmlNodeType.Element);

            reader.ReadEndElement();
        }
        /// <summary>
        /// The mirror of ReadXml, into the Targets element the caller opened and closes: one Cust
        /// per profile, holding its customisation in an Info element.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer, Processor proc)
        {
            if (targetCustomizations != null)
                foreach (KeyValuePair<Profile, TargetCustomizationInfo> kvp in targetCustomizations)
                {
                    writer.WriteStartElement("Cust");
                    proc.WriteXmlProfile(writer, kvp.Key);
                    writer.WriteStartElement("Info");
                    proc.WriteXmlTargetCust(writer, kvp.Value);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
        }

        private static int CUR_VERSION = 1;
    }
}
