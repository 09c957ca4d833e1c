using System.Collections.Generic;

namespace Oblatix.ManicTime.Shared
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Copies every entry into the target; an entry whose key is already there replaces it.
        /// </summary>
        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> target, IEnumerable<KeyValuePair<TKey, TValue>> entries)
        {
            foreach (var entry in entries)
                target[entry.Key] = entry.Value;
        }
    }
}
