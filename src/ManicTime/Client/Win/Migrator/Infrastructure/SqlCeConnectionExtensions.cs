using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Globalization;

namespace ManicTime.Client.Win.Migrator.Infrastructure
{
    /// <summary>
    /// Runs SQL on an open source connection; every DBNull value comes back as null.
    /// </summary>
    public static class SqlCeConnectionExtensions
    {
        /// <summary>
        /// No row or a NULL value gives the default of T; any other value is converted to T.
        /// </summary>
        public static T ExecuteScalar<T>(this SqlCeConnection connection, string sql, params KeyValuePair<string, object>[] parameters)
        {
            using (var command = CreateCommand(connection, sql, parameters))
            {
                var value = command.ExecuteScalar();
                if (value == null || value is DBNull)
                    return default(T);
                return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
            }
        }

        public static SqlCeRowReader ExecuteReader(this SqlCeConnection connection, string sql, params KeyValuePair<string, object>[] parameters)
        {
            return new SqlCeRowReader(CreateCommand(connection, sql, parameters));
        }

        /// <summary>
        /// Each row as an array of its values, read lazily.
        /// </summary>
        public static IEnumerable<object[]> ExecuteQuery(this SqlCeConnection connection, string sql, params KeyValuePair<string, object>[] parameters)
        {
            using (var reader = connection.ExecuteReader(sql, parameters))
            {
                while (reader.Read())
                    yield return reader.GetValues();
            }
        }

        private static SqlCeCommand CreateCommand(SqlCeConnection connection, string sql, KeyValuePair<string, object>[] parameters)
        {
            var command = new SqlCeCommand(sql, connection);
            foreach (var parameter in parameters ?? Array.Empty<KeyValuePair<string, object>>())
                command.Parameters.AddWithValue(parameter.Key, parameter.Value);
            return command;
        }
    }
}
