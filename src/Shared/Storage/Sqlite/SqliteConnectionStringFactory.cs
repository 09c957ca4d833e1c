/*
 * Builds a SQLite connection string by plain concatenation: the path and Version=3, then Password
 * when it is non-empty, and FailIfMissing=True when the file must already exist.
 */
namespace Shared.Storage.Sqlite
{
    public class SqliteConnectionStringFactory : ISqliteConnectionStringFactory
    {
        public string Create(string databasePath, string password, bool createIfMissing)
        {
            var connectionString = "Data Source=" + databasePath + ";Version=3";
            if (!string.IsNullOrEmpty(password))
                connectionString += ";Password=" + password;
            if (!createIfMissing)
                connectionString += ";FailIfMissing=True";
            return connectionString;
        }
    }
}
