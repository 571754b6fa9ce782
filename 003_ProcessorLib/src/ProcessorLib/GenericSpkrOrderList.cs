/*
 * Keeps an ordered list of speaker filter orders, each paired with a display string. Each entry
 * records its insertion position as its index, so ValueFromIndex maps a list position back to the
 * order value. FindByValueT searches linearly and returns the first matching entry as a boxed
 * struct, or null when nothing matches.
 */
using System;
using System.Collections.Generic;

namespace ProcessorLib
{
    class GenericSpkrOrderList
    {
        private readonly List<Entry> data = new List<Entry>();

        public void Add(SpkrInfo.ORDER value, string str)
        {
            Entry entry = new Entry();
            // Entries are only appended here, so on entry the index equals the entry's position in
            // data.
            entry.index = data.Count;
            entry.value = value;
            entry.@string = str;
            data.Add(entry);
        }

        public ValueType FindByValueT(SpkrInfo.ORDER value)
        {
            foreach (Entry entry in data)
            {
                if (entry.value == value)
                {
                    return entry;
                }
            }
            return null;
        }

        public SpkrInfo.ORDER ValueFromIndex(int index)
        {
            // An index outside 0..Count-1 makes the List indexer throw
            // ArgumentOutOfRangeException.
            Entry entry = data[index];
            return entry.value;
        }

        public List<Entry> Data()
        {
            return data;
        }

        public struct Entry
        {
            public int index;
            public SpkrInfo.ORDER value;
            public string @string;

            public override string ToString()
            {
                // Returning the label means anything that formats an entry as text shows its
                // display string.
                return @string;
            }
        }
    }
}
