using System.Collections.Generic;

namespace Shared.Storage.Timelines.ChangeLogs
{
    /// <summary>
    /// The property values of one entity, by property name.
    /// </summary>
    public class EntityValues : Dictionary<string, object>
    {
        /// <summary>
        /// Returns the value cast to T, or T's default when the name is missing.
        /// </summary>
        public T GetValue<T>(string name)
        {
            return TryGetValue(name, out var value) ? (T)value : default(T);
        }
    }
}
