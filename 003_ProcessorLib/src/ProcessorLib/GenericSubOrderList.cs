/*
 * Keeps high-pass order values with display labels in insertion order, where each entry's index
 * equals its position at the time it was added. Lookups work by value through a linear scan or by
 * position.
 */
using System;
using System.Collections.Generic;

namespace ProcessorLib
{
    class GenericSubOrderList
    {
        /// <summary>
        /// Scans in order and returns the first match boxed as a ValueType, or null if no entry has
        /// that value.
        /// </summary>
        public ValueType FindByValueT(SubInfo.ORDER value)
        {
            foreach (Entry entry in Data())
            {
                if (entry.value == value)
                {
                    return entry;
                }
            }
            return null;
        }
        /// <summary>
        /// An index below zero or at least Count makes the list indexer throw.
        /// </summary>
        public SubInfo.ORDER ValueFromIndex(int index)
        {
            Entry entry = data[index];
            return entry.value;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers' changes alter the stored entries.
        /// </summary>
        public List<Entry> Data()
        {
            return data;
        }
        readonly List<Entry> data = new List<Entry>();
        public struct Entry
        {
            public int index;
            public SubInfo.ORDER value;
            public string @string;
            public override string ToString()
            {
                return @string;
            }
        }

        public GenericSubOrderList()
        {
        }

        public void Add(SubInfo.ORDER value, string str)
        {
            var entry = new Entry();
            // The count before adding becomes the index, e.g. the third Add gets index 2.
            entry.index = data.Count;
            entry.value = value;
            entry.@string = str;
            data.Add(entry);
        }
    }
}
