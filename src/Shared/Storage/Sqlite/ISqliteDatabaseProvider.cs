using Shared.Storage.Databases.Sql;

namespace Shared.Storage.Sqlite
{
    public interface ISqliteDatabaseProvider : ISqlDatabase
    {
        /// <summary>
        /// Opens the database the connection string names, closing the one opened before.
        /// </summary>
        void Configure(string connectionString);

        /// <summary>
        /// Closes the open connection; the next transaction opens it again.
        /// </summary>
        void Close();
    }
}
