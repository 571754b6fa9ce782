/*
 * Copies dictionaries nested one to three levels deep. Every method builds fresh dictionaries at
 * each level, so adding or removing entries in the copy leaves the source unchanged. Keys are
 * reused as they are. Only the ICloneable variants also copy the values, by calling Clone on each
 * one.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace ProcessorLib
{
    public sealed class Helper
    {
        #region cloning functions
        /// <summary>
        /// Values are copied as they stand, so a reference-type value is shared between the source
        /// and the copy. The new dictionary uses the default equality comparer, not any comparer
        /// src was built with.
        /// </summary>
        public static Dictionary<TKey, TValue> CloneTrivialDictionary<TKey, TValue>(Dictionary<TKey, TValue> src)
        {
            Dictionary<TKey, TValue> result = new Dictionary<TKey, TValue>();
            foreach (var kvp in src)
            {
                result.Add(kvp.Key, kvp.Value);
            }
            return result;
        }
        /// <summary>
        /// Each value is replaced by its own Clone result, cast back to TValue. A null value throws
        /// on the Clone call, and a null src throws when it is enumerated.
        /// </summary>
        public static Dictionary<TKey, TValue> CloneSimpleDictionary<TKey, TValue>(Dictionary<TKey, TValue> src)
            where TValue : ICloneable
        {
            Dictionary<TKey, TValue> result = new Dictionary<TKey, TValue>();
            foreach (var kvp in src)
            {
                TValue copy = (TValue)kvp.Value.Clone();
                result.Add(kvp.Key, copy);
            }
            return result;
        }
        /// <summary>
        /// For src { a: { x: e } }, the result holds a new outer dictionary and a new inner
        /// dictionary, with e replaced by e.Clone().
        /// </summary>
        public static Dictionary<TKey1, Dictionary<TKey2, TValue>> CloneSimpleDictionary<TKey1, TKey2, TValue>(
            Dictionary<TKey1, Dictionary<TKey2, TValue>> src)
            where TValue : ICloneable
        {
            Dictionary<TKey1, Dictionary<TKey2, TValue>> result = new Dictionary<TKey1, Dictionary<TKey2, TValue>>();
            foreach (var a in src)
            {
                Dictionary<TKey2, TValue> copy = new Dictionary<TKey2, TValue>();
                result.Add(a.Key, copy);
                foreach (var kvp in a.Value)
                {
                    TValue valCopy = (TValue)kvp.Value.Clone();
                    copy.Add(kvp.Key, valCopy);
                }
            }
            return result;
        }
        /// <summary>
        /// Follows the same pattern one level deeper. A null inner dictionary at any level throws
        /// when it is enumerated.
        /// </summary>
        public static Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, TValue>>>
            CloneSimpleDictionary<TKey1, TKey2, TKey3, TValue>(
             Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, TValue>>> src)
    where TValue : ICloneable
        {
            Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, TValue>>> result =
                new Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, TValue>>>();
            foreach (var a in src)
            {
                Dictionary<TKey2, Dictionary<TKey3, TValue>> copy1 = new Dictionary<TKey2, Dictionary<TKey3, TValue>>();
                result.Add(a.Key, copy1);
                foreach (var aa in a.Value)
                {
                    Dictionary<TKey3, TValue> copy2 = new Dictionary<TKey3, TValue>();
                    copy1.Add(aa.Key, copy2);
                    foreach (var kvp in aa.Value)
                    {
                        TValue valCopy = (TValue)kvp.Value.Clone();
                        copy2.Add(kvp.Key, valCopy);
                    }
                }
            }
            return result;

        }
        #endregion 
    }

}
