using System;

namespace ProcessorLib
{
    /// <summary>
    /// The one checksum of every upload: CRC-32 (reflected, polynomial 0xEDB88320), started at
    /// initialValue, fed one byte at a time through calcNext and inverted at the end unless
    /// noInvert is set. For example, "123456789" gives 0xCBF43926.
    /// </summary>
    internal static class CRC32Tables
    {
        public static uint initialValue = 0xFFFFFFFFu;
        public static bool noInvert = false;
        private static uint[] table;

        /// <summary>
        /// Builds the byte table once; later calls keep it.
        /// </summary>
        public static void init()
        {
            if (table != null)
                return;
            uint[] t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            table = t;
        }

        public static uint calcNext(byte b, uint crc)
        {
            init();
            return table[(crc ^ b) & 0xFF] ^ (crc >> 8);
        }

        /// <summary>
        /// Ends a checksum the way the tables say: inverted unless noInvert is set.
        /// </summary>
        public static uint finish(uint crc)
        {
            return noInvert ? crc : ~crc;
        }
    }
}
