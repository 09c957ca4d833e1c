using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Text;
using System.Threading;
using ManicTime.Client.Win.Migrator.Infrastructure;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// The connection and value helpers the reader's methods call under their several names.
    /// </summary>
    public partial class SourceDatabaseReader
    {
        private const string ActivityName = "Reading source folders";

        public static SourceDatabaseReader Instantiate(string databasePath, string databasePassword)
        {
            return new SourceDatabaseReader(databasePath, databasePassword);
        }

        private SqlCeConnection CreateConnection(CancellationToken cancellationToken) => OpenConnection(cancellationToken);

        private SqlCeConnection GetHealthyConnection(CancellationToken cancellationToken) => OpenConnection(cancellationToken);

        internal static class ConnectionFactory
        {
            public static SqlCeConnection Open(SourceDatabaseReader reader, CancellationToken cancellationToken) => reader.OpenConnection(cancellationToken);

            public static SqlCeConnection OpenConnection(SourceDatabaseReader reader, CancellationToken cancellationToken) => Open(reader, cancellationToken);
        }

        internal static class SourceDbTransaction
        {
            public static SqlCeConnection Open(SourceDatabaseReader reader, CancellationToken cancellationToken) => reader.OpenConnection(cancellationToken);
        }

        internal static class CommandCreator
        {
            public static IEnumerable<object[]> Create(SqlCeConnection connection, string sql, KeyValuePair<string, object>[] parameters) => connection.ExecuteQuery(sql, parameters);

            public static IEnumerable<object[]> CreateCommand(SqlCeConnection connection, string sql, KeyValuePair<string, object>[] parameters) => Create(connection, sql, parameters);
        }

        internal static class CommandHelpers
        {
            public static IEnumerable<object[]> ExecuteRows(SqlCeConnection connection, string sql) => connection.ExecuteQuery(sql);
        }

        internal static class RowEnumeratorFactory
        {
            public static IEnumerator<object[]> Create(IEnumerable<object[]> rows) => rows.GetEnumerator();

            public static IEnumerator<object[]> GetRowEnumerator(IEnumerable<object[]> rows) => Create(rows);
        }

        internal static class ValueConverter
        {
            public static int Convert(object value) => System.Convert.ToInt32(value);
        }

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
