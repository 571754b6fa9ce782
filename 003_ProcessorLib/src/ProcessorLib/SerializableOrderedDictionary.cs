using System;
using System.Collections.Generic;

namespace ProcessorLib
{
    /// <summary>
    /// A dictionary that hands its entries back in the order they were added (the order of a
    /// dialog's choices). Entries are only ever added, never removed, so the base dictionary keeps
    /// insertion order; Remove is hidden to keep it that way.
    /// </summary>
    [Serializable]
    public class SerializableOrderedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public new bool Remove(TKey key)
        {
            throw new NotSupportedException();
        }
    }
}
