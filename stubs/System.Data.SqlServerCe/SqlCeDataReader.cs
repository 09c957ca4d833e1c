// Stand-in for the real System.Data.SqlServerCe assembly, implemented over SQLite (Mono.Data.Sqlite).
// Wraps the SQLite reader: values come with the types of their columns' declared types (INT as Int32,
// BIGINT as Int64, BIT as Boolean, DATETIME as DateTime, NVARCHAR as String, IMAGE as byte[]), NULL as DBNull.

using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeDataReader : IDisposable
    {
        private readonly SqliteCommand command;
        private readonly SqliteDataReader inner;

        internal SqlCeDataReader(SqliteCommand command, SqliteDataReader inner)
        {
            this.command = command;
            this.inner = inner;
        }

        public int FieldCount => inner.FieldCount;

        public object this[string name] => GetValue(GetOrdinal(name));

        public bool Read()
        {
            try
            {
                return inner.Read();
            }
            catch (SqliteException e)
            {
                throw new SqlCeException(e.Message, e);
            }
        }

        private int GetOrdinal(string name)
        {
            for (int i = 0; i < inner.FieldCount; i++)
                if (string.Equals(inner.GetName(i), name, StringComparison.OrdinalIgnoreCase))
                    return i;
            throw new IndexOutOfRangeException(name);
        }

        public object GetValue(int ordinal)
        {
            return inner.GetValue(ordinal) ?? DBNull.Value;
        }

        public void Dispose()
        {
            inner.Dispose();
            command.Dispose();
        }
    }
}
