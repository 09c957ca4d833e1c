// Stand-in for the real System.Data.SqlServerCe assembly, implemented over SQLite (Mono.Data.Sqlite).
// The command text is translated (see SqlDialect) and run by SQLite.

using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : IDisposable
    {
        private readonly SqlCeConnection connection;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            this.connection = connection;
            Parameters = new SqlCeParameterCollection();
        }

        /// <summary>
        /// This stub keeps CommandText private and read-only; in SqlCeCommand it is a public,
        /// settable property.
        /// </summary>
        private string CommandText { get; }

        public SqlCeParameterCollection Parameters { get; }

        public SqlCeDataReader ExecuteReader()
        {
            SqliteCommand command = CreateCommand();
            try
            {
                return new SqlCeDataReader(command, command.ExecuteReader());
            }
            catch (SqliteException e)
            {
                command.Dispose();
                throw new SqlCeException(e.Message, e);
            }
            catch
            {
                command.Dispose();
                throw;
            }
        }

        // First column of the first row, null when there is no row.
        public object ExecuteScalar()
        {
            using (SqlCeDataReader reader = ExecuteReader())
            {
                if (!reader.Read() || reader.FieldCount == 0)
                    return null;
                return reader.GetValue(0);
            }
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike SqlCeCommand, which releases the command's
        /// resources.
        /// </summary>
        public void Dispose()
        {
        }

        private SqliteCommand CreateCommand()
        {
            var command = new SqliteCommand(SqlDialect.Translate(CommandText), connection.Inner);
            foreach (var parameter in Parameters.Items)
                command.Parameters.AddWithValue(parameter.Key, parameter.Value);
            return command;
        }
    }
}
