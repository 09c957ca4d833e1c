// Stand-in for the real System.Data.SqlServerCe assembly, implemented over SQLite (Mono.Data.Sqlite).
// Only the members the program uses are provided.

using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : IDisposable
    {
        // Table kept by this stand-in in databases that were created with a password (one row).
        internal const string PasswordTableName = "__SqlCePassword";

        private readonly string dataSource;
        private readonly string password;
        private SqliteConnection inner;

        public SqlCeConnection(string connectionString)
        {
            // Keys are case-insensitive; values may be quoted. "Persist Security Info" is accepted and ignored.
            var builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            dataSource = GetValue(builder, "Data Source");
            password = GetValue(builder, "Password");
            if (string.IsNullOrEmpty(password))
                password = null;
        }

        internal SqliteConnection Inner
        {
            get
            {
                if (inner == null)
                    throw new InvalidOperationException("The connection is not open.");
                return inner;
            }
        }

        public void Open()
        {
            string path = dataSource ?? string.Empty;
            if (path.Length == 0 || !File.Exists(path))
                throw new SqlCeException(
                    $"The database file cannot be found. Check the path to the database. [ Data Source = {path} ]");

            // Same as "Data Source={path};Version=3;FailIfMissing=True", with the path quoted when needed.
            var sqliteBuilder = new DbConnectionStringBuilder();
            sqliteBuilder["Data Source"] = path;
            sqliteBuilder["Version"] = "3";
            sqliteBuilder["FailIfMissing"] = "True";

            // The password is never passed to SQLite, so the file is not encrypted. SQL Server
            // Compact, by contrast, uses the password to encrypt the database. Here the password
            // is only compared with a row stored in the file.
            var connection = new SqliteConnection(sqliteBuilder.ConnectionString);
            try
            {
                connection.Open();
                CheckPassword(connection, path);
            }
            catch (SqliteException e)
            {
                connection.Dispose();
                throw new SqlCeException(e.Message, e);
            }
            catch
            {
                connection.Dispose();
                throw;
            }

            inner = connection;
        }

        public void Dispose()
        {
            inner?.Dispose();
            inner = null;
        }

        private void CheckPassword(SqliteConnection connection, string path)
        {
            using (var exists = new SqliteCommand(
                "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @name COLLATE NOCASE", connection))
            {
                exists.Parameters.AddWithValue("@name", PasswordTableName);
                if (Convert.ToInt64(exists.ExecuteScalar()) == 0)
                    return; // no password kept: any password opens the database
            }

            object stored;
            using (var select = new SqliteCommand("SELECT Password FROM " + PasswordTableName + " LIMIT 1", connection))
                stored = select.ExecuteScalar();

            string storedPassword = stored == null || stored is DBNull ? null : Convert.ToString(stored);
            if (password == null || !string.Equals(password, storedPassword, StringComparison.Ordinal))
                throw new SqlCeException(
                    $"The specified password does not match the database password. [ Data Source = {path} ]");
        }

        private static string GetValue(DbConnectionStringBuilder builder, string key)
        {
            object value;
            return builder.TryGetValue(key, out value) && value != null ? Convert.ToString(value) : null;
        }
    }
}
