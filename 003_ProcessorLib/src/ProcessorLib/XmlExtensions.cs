using System;
using System.Xml;

namespace ProcessorLib
{
    /// <summary>
    /// The attribute readers and the SubInfo writer of ProcessorHelpers, as extension methods of
    /// the reader and writer. A missing attribute throws XmlException.
    /// </summary>
    internal static class XmlExtensions
    {
        public static string GetRequiredAttribute(this XmlReader reader, string name)
        {
            return ProcessorHelpers.ReadStringAttribute(reader, name);
        }

        public static double GetRequiredAttributeDouble(this XmlReader reader, string name)
        {
            return ProcessorHelpers.ReadDoubleAttribute(reader, name);
        }

        /// <summary>
        /// Also reads a value written with a decimal comma.
        /// </summary>
        public static double GetRequiredAttributeDoubleLowHigh(this XmlReader reader, string name)
        {
            return ProcessorHelpers.ReadLenientDoubleAttribute(reader, name);
        }

        public static int GetRequiredAttributeInt(this XmlReader reader, string name)
        {
            return ProcessorHelpers.ReadIntAttribute(reader, name);
        }

        public static bool GetRequiredAttributeBoolean(this XmlReader reader, string name)
        {
            return ProcessorHelpers.ReadBoolAttribute(reader, name);
        }

        public static SubInfo GetSubInfo(this XmlReader reader)
        {
            return ProcessorHelpers.ReadSubInfo(reader);
        }

        public static void SetSubInfo(this XmlWriter writer, SubInfo src)
        {
            ProcessorHelpers.WriteSubInfo(writer, src);
        }
    }
}
