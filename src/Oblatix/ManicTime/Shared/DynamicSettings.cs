using System.Collections;
using System.Collections.Generic;

namespace Oblatix.ManicTime.Shared
{
    /// <summary>
    /// Immutable set of named setting values; Set and Add return a new instance and leave this one
    /// unchanged.
    /// </summary>
    public sealed class DynamicSettings : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly Dictionary<string, object> values;

        public DynamicSettings() : this(new Dictionary<string, object>())
        {
        }

        private DynamicSettings(Dictionary<string, object> values)
        {
            this.values = values;
        }

        /// <summary>
        /// Adds the value or replaces the one already stored under the key.
        /// </summary>
        public DynamicSettings Set(string key, object value)
        {
            var copy = new Dictionary<string, object>(values);
            copy[key] = value;
            return new DynamicSettings(copy);
        }

        /// <summary>
        /// Adds a value under a key that is not there yet; an existing key throws.
        /// </summary>
        public DynamicSettings Add(string key, object value)
        {
            var copy = new Dictionary<string, object>(values);
            copy.Add(key, value);
            return new DynamicSettings(copy);
        }

        /// <summary>
        /// Returns null for a key that holds no value.
        /// </summary>
        public object Get(string key)
        {
            return values.TryGetValue(key, out var value) ? value : null;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
