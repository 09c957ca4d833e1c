using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    public static class DatabaseMigrator
    {
        /// <summary>
        /// Opens the source with the given password before anything is moved; a wrong or missing
        /// password throws.
        /// </summary>
        public static void MoveTrackings(DatabaseMigrationSettings settings, CancellationToken cancellationToken)
        {
            SourceDatabaseReader.Instantiate(settings.SourceDatabasePath, settings.DatabasePassword).AssertPassword(cancellationToken);
        }
    }
}
