using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

// Stand-in for the processor itself (namespace DeviceComm): it answers text commands as a device
// does. A set is echoed and remembered; a query "X?" answers the last set that starts with X
// ("ARCCRP1" then "ARCCRP?" gives "ARCCRP1"), or X followed by the device's own value (the firmware
// version for "IDS", "1" for "Z1POW" and "SUB", "0" otherwise); a single capital letter ("H", "S",
// "A") answers the value of the last set of its small letter ("h1f" then "H" gives "1f"), and is
// echoed as a set when there is none ("B"). The ARC switch "ARCEN<state>" is answered, set or
// queried, in its short form "ARC<state>" ("ARCEN0" gives "ARC0"), the form the commands expect. The
// coefficient blocks ("ARCBLK...") are summed with CRC-32 as they come, and "ARCBCK?" and
// "ARCFCK<block>?" answer the sums of the current and of each written ("ARCBWR<block>") block.
// The firmware blocks ("PRGB0...") are kept as text, and the startup record ("PRGF01...") that
// ends an update makes the first version "N.N.N" in that text the device's firmware version.
// "F1" before a command addresses the second unit of a pair and is kept as part of the text.
namespace DeviceComm
{
    public class StubDevice : IDevice
    {
        private readonly string model, name;
        private bool connected;
        private readonly List<string> sets = new List<string>();
        private readonly List<string> received = new List<string>();
        private readonly Dictionary<string, uint> blockSums = new Dictionary<string, uint>();
        private readonly Dictionary<string, uint> writtenSums = new Dictionary<string, uint>();
        private readonly Dictionary<string, StringBuilder> images = new Dictionary<string, StringBuilder>();

        internal StubDevice(string model, string name)
        {
            this.model = model;
            this.name = name;
            Answering = true;
            FirmwareVersion = "1.0.0";
        }

        public string Name { get { return name; } }
        public string Model { get { return model; } }
        public string Path { get { return "stub:" + name; } }
        public bool Connected { get { return connected; } }

        public void disconnect()
        {
            connected = false;
        }

        /// <summary>
        /// False: the device neither connects nor answers.
        /// </summary>
        public bool Answering { get; set; }

        /// <summary>
        /// A command starting with this text is answered "ERR" and not kept (null: none).
        /// </summary>
        public string Refuse { get; set; }

        /// <summary>
        /// What the firmware version query "IDS?" answers after "IDS"; a firmware update sets it.
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Every command received, in order.
        /// </summary>
        public List<string> Received
        {
            get { lock (received) return new List<string>(received); }
        }

        internal void Connect()
        {
            if (!Answering)
                throw new CommException(string.Format("No answer from {0}", name), Path);
            connected = true;
        }

        /// <summary>
        /// The reply to one command, or null when the device does not answer.
        /// </summary>
        internal string Answer(string command)
        {
            if (!Answering || command == null)
                return null;
            lock (received)
            {
                received.Add(command);
                if (Refuse != null && command.StartsWith(Refuse, StringComparison.Ordinal))
                    return "ERR";
                if (command.EndsWith("?"))
                    return Query(command.Substring(0, command.Length - 1));
                string value = command.Length == 1 && char.IsUpper(command[0]) ? LetterQuery(char.ToLowerInvariant(command[0]).ToString()) : null;
                if (value != null)
                    return value;
                Set(command);
                return Reply(command);
            }
        }

        private string Query(string key)
        {
            string unit = key.StartsWith("F1") ? "F1" : "";
            string bare = key.Substring(unit.Length);
            if (bare == "ARCBCK")
                return key + Sum(blockSums, unit);
            if (bare.StartsWith("ARCFCK"))
                return key + Sum(writtenSums, key);
            for (int i = sets.Count - 1; i >= 0; --i)
            {
                if (sets[i].Length > key.Length && sets[i].StartsWith(key, StringComparison.Ordinal))
                    return Reply(sets[i]);
            }
            if (bare == "IDS")
                return key + FirmwareVersion;
            if (bare == "Z1POW" || bare == "SUB")
                return key + "1";
            return Reply(key + "0");
        }

        /// <summary>
        /// The form in which the device answers a set: the set itself, but "ARC" and the state for the
        /// ARC switch ("ARCEN0" gives "ARC0").
        /// </summary>
        private static string Reply(string set)
        {
            string unit = set.StartsWith("F1") ? "F1" : "";
            string bare = set.Substring(unit.Length);
            if (bare.Length == 6 && bare.StartsWith("ARCEN"))
                return unit + "ARC" + bare.Substring(5);
            return set;
        }

        private string LetterQuery(string letter)
        {
            for (int i = sets.Count - 1; i >= 0; --i)
            {
                if (sets[i].Length > 1 && sets[i].StartsWith(letter, StringComparison.Ordinal))
                    return sets[i].Substring(1);
            }
            return null;
        }

        private void Set(string command)
        {
            string unit = command.StartsWith("F1") ? "F1" : "";
            string bare = command.Substring(unit.Length);
            if (bare.StartsWith("ARCBLK"))
            {
                // "ARCBLK" + 4 hex digits of offset, then words of 8 hex digits, low byte first into the sum.
                uint sum = blockSums.ContainsKey(unit) ? blockSums[unit] : 0xFFFFFFFFu;
                for (int i = unit.Length + 10; i + 8 <= command.Length; i += 8)
                {
                    uint word = uint.Parse(command.Substring(i, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    for (int b = 0; b < 4; ++b)
                        sum = Crc(sum, (byte)(word >> (8 * b)));
                }
                blockSums[unit] = sum;
                return;
            }
            if (bare == "PRGS01")
                images.Remove(unit);
            if (bare.StartsWith("PRGB0"))
            {
                // "PRGB0" + 8 hex digits of address, 4 of length, the bytes in hex, then the CRC.
                if (!images.ContainsKey(unit))
                    images[unit] = new StringBuilder();
                int length = int.Parse(bare.Substring(13, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                for (int i = 0; i < length; i++)
                    images[unit].Append((char)byte.Parse(bare.Substring(17 + 2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                return;
            }
            if (bare.StartsWith("PRGF01"))
            {
                Match version = Regex.Match(images.ContainsKey(unit) ? images[unit].ToString() : "", @"\d+\.\d+\.\d+");
                if (version.Success)
                    FirmwareVersion = version.Value;
                images.Remove(unit);
            }
            if (bare.StartsWith("ARCBWR"))
            {
                writtenSums[unit + "ARCFCK" + bare.Substring(6)] = blockSums.ContainsKey(unit) ? blockSums[unit] : 0xFFFFFFFFu;
                blockSums.Remove(unit);
            }
            // Only the newest set of each text is kept, so the list stays as long as the different sets.
            sets.Remove(command);
            sets.Add(command);
        }

        private static string Sum(Dictionary<string, uint> sums, string key)
        {
            uint sum = sums.ContainsKey(key) ? sums[key] : 0xFFFFFFFFu;
            return (~sum).ToString("X8", CultureInfo.InvariantCulture);
        }

        private static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }
}
