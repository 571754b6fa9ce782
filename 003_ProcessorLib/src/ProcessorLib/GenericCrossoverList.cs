/*
 * Ordered list of value and label entries for drop-downs; each entry's index is its position at
 * Add, which ValueFromIndex and combo selections rely on.
 */
using System;
using System.Collections.Generic;

namespace ProcessorLib {
	internal class GenericCrossoverList {
		public struct Entry {
			public int index;
			public uint value;
			public String @string;

			public override string ToString() {
				return @string;
			}
		};
		readonly List<Entry> data = new List<Entry>();

		public void Add(uint value, String str) {
			Entry e = new Entry();
			e.index = data.Count;
			e.value = value;
			e.@string = str;
			data.Add(e);
		}

		/// <summary>
		/// Returns the first entry with that value, boxed, or null when none matches.
		/// </summary>
		public ValueType FindByValueT(uint value) {
			foreach (var i in this.data) {
				if (i.value == value) {
					return i;
				}
			}
			return null;
		}

		public uint ValueFromIndex(int index) {
			var val = data[index];
			return val.value;
		}

		public List<Entry> Data() {
			return data;
		}
	}
}
