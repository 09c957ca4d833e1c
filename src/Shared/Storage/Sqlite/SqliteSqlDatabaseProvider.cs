using Shared.Storage.Databases.Sql;

namespace Shared.Storage.Sqlite
{
    public class SqliteSqlDatabaseProvider
    {
        private readonly ISqliteConnectionStringFactory connectionStringFactory;

        public SqliteSqlDatabaseProvider(ISqliteConnectionStringFactory connectionStringFactory)
        {
            this.connectionStringFactory = connectionStringFactory;
        }

        /// <summary>
        /// Returns a database that opens the file only when its first transaction begins; for a null
        /// path, beginning a transaction throws.
        /// </summary>
        public ISqlDatabase Instantiate(string databasePath)
        {
            return new SqliteDatabaseProvider(databasePath == null ? null : connectionStringFactory.Create(databasePath, "", true));
        }
    }
}
