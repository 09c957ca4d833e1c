/*
 * Immutable holder for the source database path and its password, built once by the configuration
 * startup service and registered in the container for services resolved later.
 */
using System.IO;
using Oblatix.ManicTime.Shared.AppSettings;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    public class MigrateConfiguration
    {
        private readonly string _sourceDatabasePath;
        /// <summary>
        /// Null when the app settings hold no database password.
        /// </summary>
        private readonly string _databasePassword;

        public string SourceDatabasePath => _sourceDatabasePath;
        public string DatabasePassword => _databasePassword;

        /// <summary>
        /// The folder the source database lies in.
        /// </summary>
        public string DataFolder => Path.GetDirectoryName(_sourceDatabasePath);

        public MigrateConfiguration(string sourceDatabasePath, string databasePassword)
        {
            _sourceDatabasePath = sourceDatabasePath;
            _databasePassword = databasePassword;
        }
    }
}
