/*
 * Serializes a whole document to and from XML and carries it to ArcDocument's constructor. ReadXml
 * takes the root attributes, resolves the processor from the product name, then hands each child
 * element (Measurements, Targets, Solution, Info) to that part's own ReadXml along with the
 * processor. WriteXml writes the same attributes and children, writing Targets only under valid
 * measurements and Solution only under valid targets. Create assembles a File from in-memory parts
 * for saving.
 */
using System;
using System.IO;
using System.Xml;
using ProcessorLib;
using System.Security.Cryptography;

namespace ArcDoc
{
    /// <summary>
    /// An XML serializable wrapper for all the information contained in an Arc document.
    /// </summary>
    public class File
    {
        ///<summary>The current version of the document. Updated whenever a 
        ///backwards-incompatible change is necessary.</summary>
        public static int CUR_VERSION = 1;
        
        ///<summary>Version of this document</summary>
        public int version = 1;
        ///<summary>The name of the analyzer that generated this document.</summary>
        public string name;
        ///<summary>The name of the target product.</summary>
        public string productName;

        /// <summary>
        /// Set by ReadXml from the product name, or by Create; every child reader and writer
        /// receives it.
        /// </summary>
        public Processor Proc;

        public Measurements measurements;
        public TargetInfo targets;
        public EqSolution solution;
        public PrintInfoFromUser printInfo;

        ///<summary>
        ///Creates a new, empty file.
        ///</summary>
        public File()
        {
        }
        /// <summary>
        /// The reader must be positioned on the root element so that its attributes are available.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            if (reader.HasAttributes)
                for (int i = 0; i < reader.AttributeCount; i++)
                {
                    reader.MoveToAttribute(i);
                    if (reader.Name.Equals("Version"))
                        version = reader.ReadContentAsInt();
                    else if (reader.Name.Equals("Name"))
                        name = reader.ReadContentAsString();
                    else if (reader.Name.Equals("ProductName"))
                        productName = reader.ReadContentAsString();
                }

            // Once the processor is found, productName is replaced with its Model and the Name
            // attribute read above is replaced with the processor's name.
            Processor processor = Processor.Lookup(productName);
            Proc = processor;
            if (processor == null)
                throw new XmlException("Unrecognized target product");
            productName = processor.Model;
            name = Proc.Name;

            // Moves from the last attribute back to the owning element.
            reader.MoveToContent();

            // Skips the ArcDocument root element itself, along with any following nodes of that
            // name, to reach its content.
            if (reader.Name.Equals("ArcDocument"))
            {
                while (reader.Read() && reader.Name.Equals("ArcDocument"))
                { }
            }

            // Each child ReadXml must leave the reader past its element; otherwise this loop would
            // find the same element again and read it forever. Non-element nodes are skipped, any
            // unknown element aborts the whole load, and the loop ends when the input ends.
            while (true)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name.Equals("Measurements"))
                    {
                        Measurements m = new Measurements();
                        measurements = m;
                        m.ReadXml(reader, Proc);
                    }

                    else if (reader.Name.Equals("Targets"))
                    {
                        TargetInfo t = new TargetInfo();
                        targets = t;
                        t.ReadXml(reader, Proc);
                    }

                    else if (reader.Name.Equals("Solution"))
                    {
                        EqSolution e = new EqSolution();
                        solution = e;
                        e.ReadXml(reader, Proc);
                    }

                    else if (reader.Name.Equals("Info"))
                    {
                        PrintInfoFromUser p = new PrintInfoFromUser();
                        printInfo = p;
                        p.ReadXml(reader, Proc);
                    }
                    else
                        throw new XmlException("Unexpected element: " + reader.Name);
                }
                else if (!reader.Read())
                    break;
            }
        }

        /// <summary>
        /// Writes onto an element the caller has already opened; the caller also closes it.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("Version", version.ToString());
            writer.WriteAttributeString("ProductName", productName);
            writer.WriteAttributeString("Name", name);


            // The nesting matches the constructor of ArcDocument, which only uses targets when
            // there are measurements and a solution when there are targets.
            if (measurements != null)
                if (measurements.GetOriginalSpeakerMeasurements() != null)
                {
                    writer.WriteStartElement("Measurements");
                    measurements.WriteXml(writer, Proc);
                    // WriteFullEndElement always writes a separate end tag, even when the element
                    // is empty.
                    writer.WriteFullEndElement();

                    if (targets != null)
                        if (targets.TargetCustomizations != null)
                        {
                            writer.WriteStartElement("Targets");
                            targets.WriteXml(writer, Proc);
                            writer.WriteFullEndElement();

                            if (solution != null)
                                if (solution.Data != null)
                                {
                                    writer.WriteStartElement("Solution");
                                    solution.WriteXml(writer, Proc);
                                    writer.WriteFullEndElement();
                                }
                        }
                }
            // Info is written whether or not any measurements were written.
            if (printInfo != null)
            {
                writer.WriteStartElement("Info");
                printInfo.WriteXml(writer, Proc);
                writer.WriteFullEndElement();
            }
         }

        /// <summary>
        /// Each argument is downcast to the concrete type; null passes through as null, and an
        /// instance of any other type throws InvalidCastException.
        /// </summary>
        public static File Create(Processor proc, string name, string productName, BaseMeasurements results,
            BaseTargetInfo targets, SystemEq eq, PrintInformation info)
        {
            File retVal = new File();
            retVal.Proc = proc;
            retVal.name = name;
            retVal.productName = productName;
            retVal.measurements = (Measurements)results;
            retVal.targets = (TargetInfo)targets;
            retVal.solution = (EqSolution)eq;
            retVal.printInfo = (PrintInfoFromUser)info;
            return retVal;
        }



    }

}
