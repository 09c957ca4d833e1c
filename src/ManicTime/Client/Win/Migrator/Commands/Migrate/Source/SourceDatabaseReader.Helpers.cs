using System;
using System.Data.SqlServerCe;
using System.Text;
using System.Threading;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// The connection and value helpers the reader's methods call.
    /// </summary>
    public partial class SourceDatabaseReader
    {
        private const string ActivityName = "Reading source folders";

        public static SourceDatabaseReader Instantiate(string databasePath, string databasePassword)
        {
            return new SourceDatabaseReader(databasePath, databasePassword);
        }

        private SqlCeConnection CreateConnection(CancellationToken cancellationToken) => OpenConnection(cancellationToken);

        internal static class NullableValueConverter
        {
            /// <summary>
            /// A null value gives the fallback.
            /// </summary>
            public static string Convert(object value, string fallback) => value == null ? fallback : System.Convert.ToString(value);
        }

        internal static class DbValueReader
        {
            public static int? Read(object value) => value == null ? (int?)null : System.Convert.ToInt32(value);
        }

        internal static class JsonStringReader
        {
            /// <summary>
            /// JSON kept as text, or as UTF-8 bytes.
            /// </summary>
            public static string Read(object value) => value is byte[] bytes ? Encoding.UTF8.GetString(bytes) : (string)value;
        }

        internal static class SqlTextLiteral
        {
            /// <summary>
            /// The name as a quoted SQL text literal.
            /// </summary>
            public static string Quote(string name) => "'" + name.Replace("'", "''") + "'";

            public static string QuotePath(string path) => Quote(path.Replace('\\', '/'));
        }
    }
}
