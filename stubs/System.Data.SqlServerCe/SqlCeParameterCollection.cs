// Stand-in for the real System.Data.SqlServerCe assembly, implemented over SQLite (Mono.Data.Sqlite).
// Holds a command's parameters until the command is executed.

using System.Collections.Generic;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeParameterCollection
    {
        private readonly List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();

        internal SqlCeParameterCollection()
        {
        }

        internal IEnumerable<KeyValuePair<string, object>> Items => items;

        // The name may be given with or without its leading '@'; null is sent as DBNull.
        public void AddWithValue(string parameterName, object value)
        {
            string name = parameterName.StartsWith("@") ? parameterName : "@" + parameterName;
            items.Add(new KeyValuePair<string, object>(name, value ?? DBNull.Value));
        }
    }
}
