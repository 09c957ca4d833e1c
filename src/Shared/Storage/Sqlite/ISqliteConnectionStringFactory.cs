/*
 * Builds a SQLite connection string from a file path, a password and a create option.
 */
namespace Shared.Storage.Sqlite
{
    public interface ISqliteConnectionStringFactory
    {
        string Create(string databasePath, string password, bool createIfMissing);
    }
}
