/*
 * Fixed console texts for the migration. Joined around a path, the two source-not-found parts give
 * Source database not found: 'path'.
 */
namespace ManicTime.Client.Win.Migrator.Properties
{
    /// <summary>
    /// The texts the migration prints on the console.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The format uses a 24-hour clock and has no fractional seconds.
        /// </summary>
        internal static string ConsoleDateFormat => "yyyy-MM-dd HH:mm:ss";

        internal static string LogMigrationStarted => "Migration started.";

        internal static string LogMigrationEnded => "Migration ended.";

        internal static string LogMigrationFinished => "Migration finished.";

        internal static string LogSourceDatabaseNotFoundStart => "Source database not found: '";

        internal static string LogSourceDatabaseNotFoundEnd => "'.";

        internal static string LogSourceDatabaseRemoved => "Source database removed.";
    }
}
