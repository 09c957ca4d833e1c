/*
 * Carries the source database path and its password, both fixed at construction, to the migration
 * that opens the source.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    public class DatabaseMigrationSettings
    {
        public DatabaseMigrationSettings(string sourceDatabasePath, string databasePassword)
        {
            SourceDatabasePath = sourceDatabasePath;
            DatabasePassword = databasePassword;
        }

        public string SourceDatabasePath { get; }

        public string DatabasePassword { get; }
    }
}
