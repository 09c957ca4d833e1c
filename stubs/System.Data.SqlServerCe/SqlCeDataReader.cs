// Stand-in for the real System.Data.SqlServerCe assembly, implemented over SQLite (Mono.Data.Sqlite).
// Wraps the SQLite reader. Values are what Mono.Data.Sqlite gives for the column's declared type; they are
// converted only where that differs from the provider's types (e.g. a column declared "int IDENTITY(1,1)",
// which Mono.Data.Sqlite does not recognise as INT and returns as Int64).

using System.Globalization;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeDataReader : IDisposable
    {
        private readonly SqliteCommand command;
        private readonly SqliteDataReader inner;
        private Type[] expectedTypes;

        internal SqlCeDataReader(SqliteCommand command, SqliteDataReader inner)
        {
            this.command = command;
            this.inner = inner;
        }

        public int FieldCount => inner.FieldCount;

        public object this[int ordinal] => GetValue(ordinal);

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

        public string GetName(int ordinal)
        {
            return inner.GetName(ordinal);
        }

        public int GetOrdinal(string name)
        {
            int count = inner.FieldCount;
            for (int i = 0; i < count; i++)
                if (string.Equals(inner.GetName(i), name, StringComparison.Ordinal))
                    return i;
            for (int i = 0; i < count; i++)
                if (string.Equals(inner.GetName(i), name, StringComparison.OrdinalIgnoreCase))
                    return i;
            throw new IndexOutOfRangeException(name);
        }

        public object GetValue(int ordinal)
        {
            object value;
            try
            {
                value = inner.GetValue(ordinal);
            }
            catch (SqliteException e)
            {
                throw new SqlCeException(e.Message, e);
            }

            if (value == null)
                return DBNull.Value;
            if (value is DBNull)
                return value;

            Type expected = ExpectedType(ordinal);
            if (expected == null || expected.IsInstanceOfType(value))
                return value;
            return Convert(value, expected);
        }

        public void Dispose()
        {
            inner.Dispose();
            command.Dispose();
        }

        private Type ExpectedType(int ordinal)
        {
            if (expectedTypes == null)
            {
                var types = new Type[inner.FieldCount];
                for (int i = 0; i < types.Length; i++)
                    types[i] = TypeForDeclared(inner.GetDataTypeName(i));
                expectedTypes = types;
            }
            return expectedTypes[ordinal];
        }

        // The provider's type for a declared column type, by its first word ("nvarchar(100)" -> NVARCHAR,
        // "int IDENTITY(1,1)" -> INT). INTEGER and undeclared expressions are left as SQLite gives them.
        private static Type TypeForDeclared(string declared)
        {
            if (string.IsNullOrEmpty(declared))
                return null;

            int start = 0;
            while (start < declared.Length && char.IsWhiteSpace(declared[start]))
                start++;
            int end = start;
            while (end < declared.Length && (char.IsLetterOrDigit(declared[end]) || declared[end] == '_'))
                end++;

            switch (declared.Substring(start, end - start).ToUpperInvariant())
            {
                case "INT": return typeof(int);
                case "BIGINT": return typeof(long);
                case "BIT": return typeof(bool);
                case "DATETIME": return typeof(DateTime);
                case "FLOAT": return typeof(double);
                case "NVARCHAR":
                case "NTEXT": return typeof(string);
                case "IMAGE":
                case "VARBINARY": return typeof(byte[]);
                default: return null;
            }
        }

        // Best effort; a value that cannot be converted is returned as SQLite gave it.
        private static object Convert(object value, Type expected)
        {
            try
            {
                if (expected == typeof(int))
                    return System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
                if (expected == typeof(long))
                    return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
                if (expected == typeof(double))
                    return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (expected == typeof(bool))
                {
                    var text = value as string;
                    if (text != null)
                    {
                        long number;
                        if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                            return number != 0;
                        return bool.Parse(text);
                    }
                    return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
                }
                if (expected == typeof(DateTime))
                {
                    var text = value as string;
                    if (text != null)
                        return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.None);
                    return value;
                }
                if (expected == typeof(string))
                {
                    var bytes = value as byte[];
                    if (bytes != null)
                        return Encoding.UTF8.GetString(bytes);
                    return System.Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                if (expected == typeof(byte[]))
                {
                    var text = value as string;
                    if (text != null)
                        return Encoding.UTF8.GetBytes(text);
                    return value;
                }
            }
            catch (FormatException)
            {
            }
            catch (InvalidCastException)
            {
            }
            catch (OverflowException)
            {
            }
            return value;
        }
    }
}
