/*
 * Runs SQL on an open connection, either as plain text or as a query with its parameters, and
 * returns a row reader.
 */
using System.Data.SqlServerCe;

namespace ManicTime.Client.Win.Migrator.Infrastructure.SqlCe
{
    public static class SqlCeExecutor
    {
        public static SqlCeRowReader ExecuteReader(SqlCeConnection connection, string sql) => connection.ExecuteReader(sql);

        public static SqlCeRowReader ExecuteReader(SqlCeConnection connection, SqlCeQuery query) => connection.ExecuteReader(query.Text, query.Parameters);
    }
}
