using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;

namespace ManicTime.Client.Win.Migrator.Infrastructure
{
    /// <summary>
    /// Reads the rows of one command. Enumerating it yields the reader itself at each row, so a
    /// row's values are read while the loop is on it; the enumeration disposes the reader.
    /// </summary>
    public sealed class SqlCeRowReader : IDisposable
    {
        private readonly SqlCeCommand command;
        private readonly SqlCeDataReader reader;
        private bool disposed;

        internal SqlCeRowReader(SqlCeCommand command)
        {
            this.command = command;
            reader = command.ExecuteReader();
        }

        public object this[int ordinal] => ToValue(reader.GetValue(ordinal));

        public object this[string name] => ToValue(reader[name]);

        public bool Read() => reader.Read();

        public object[] GetValues()
        {
            var values = new object[reader.FieldCount];
            for (var i = 0; i < values.Length; i++)
                values[i] = this[i];
            return values;
        }

        public IEnumerator<SqlCeRowReader> GetEnumerator()
        {
            using (this)
            {
                while (Read())
                    yield return this;
            }
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            reader.Dispose();
            command.Dispose();
        }

        private static object ToValue(object value) => value is DBNull ? null : value;
    }
}
