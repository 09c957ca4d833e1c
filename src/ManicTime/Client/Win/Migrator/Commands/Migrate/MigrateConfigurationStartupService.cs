/*
 * Prepares and runs the migration from the old database file to a new one. StartAsync reads paths
 * from a settings snapshot and stops the application if the source is missing. It then registers a
 * MigrateConfiguration in the container, moves trackings, copies the source into the temp folder
 * with progress, and points the settings at a SQLite file in the temp folder. StopAsync acts only
 * if MigrationResult.Completed: it replaces the target database with that temp file and deletes
 * the source unless a database file name was configured. The path fields are set in StartAsync and
 * read in StopAsync, so StartAsync must run first.
 */
using Autofac;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.StartupServices;
using ManicTime.Client.Win.Migrator.Infrastructure;
using ManicTime.Client.Win.Migrator.Infrastructure.ConsoleWriting;
using ManicTime.Client.Win.Migrator.Infrastructure.Logging;
using ManicTime.Client.Win.Migrator.Properties;
using Shared.Storage;
using Shared.Storage.Sqlite;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    public class MigrateConfigurationStartupService : IStartupService
    {
        /// <summary>
        /// Fallback source file name, used when the settings give no database file name.
        /// </summary>
        private const string SourceDatabaseName = "ManicTime.sdf";
        internal const string TargetDatabaseName = "ManicTimeCore.db";

        private readonly GlobalAppSettings _appSettings;
        private readonly ISqliteConnectionStringFactory _sqliteConnectionStringFactory;
        private readonly IContainer _container;
        private readonly ProgressReport _progressReport;
        private readonly TempFileHandler _tempFileHandler;

        /// <summary>
        /// These paths are filled by StartAsync and read again by StopAsync.
        /// </summary>
        private string _sourceDatabasePath;
        private string _sourceDatabaseCopyPath;
        private string _targetDatabasePath;
        private string _databasePassword;
        private string _targetBackupDatabasePath;

        public MigrateConfigurationStartupService(
            GlobalAppSettings appSettings,
            ISqliteConnectionStringFactory sqliteConnectionStringFactory,
            IContainer container,
            ProgressReport progressReport,
            TempFileHandler tempFileHandler)
        {
            _appSettings = appSettings;
            _sqliteConnectionStringFactory = sqliteConnectionStringFactory;
            _container = container;
            _progressReport = progressReport;
            _tempFileHandler = tempFileHandler;
        }

        public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            var appSettings = _appSettings.GlobalSettingsSnapshot();

            // If the setting is missing or null, the null-conditional chain falls through to the
            // default name.
            var sourceDatabaseName = appSettings.GetValue(ManicTimeConstants.DatabaseFileNamePropertyName)?.ToString() ?? SourceDatabaseName;

            _sourceDatabasePath = Path.Combine(appSettings.GetLocalDataFolder(), sourceDatabaseName);

            _sourceDatabaseCopyPath = Path.Combine(appSettings.GetTempDataFolder(), GetTempFileName(sourceDatabaseName));

            _targetDatabasePath = Path.Combine(appSettings.GetLocalDataFolder(), TargetDatabaseName);

            // The new database is built at this temp path first and only moved to
            // _targetDatabasePath in StopAsync.
            _targetBackupDatabasePath = Path.Combine(appSettings.GetTempDataFolder(), GetTempFileName(TargetDatabaseName));

            _databasePassword = appSettings.GetValue(ManicTimeConstants.DatabasePasswordPropertyName)?.ToString();
            // A missing source ends startup before the container or any file is touched.
            if (!File.Exists(_sourceDatabasePath))
            {
                MigratorLogger.Log(new ConsoleEntry.Error(Resources.LogSourceDatabaseNotFoundStart + _sourceDatabasePath + Resources.LogSourceDatabaseNotFoundEnd));
                return StartupServiceStartResult.StopApplication;
            }

            var configuration = new MigrateConfiguration(_sourceDatabasePath, _databasePassword);

            MigratorLogger.Log(new ConsoleEntry.Info(Resources.LogMigrationStarted));

            {
                // Update adds the configuration to the already built container, so services
                // resolved after this point can take a MigrateConfiguration.
                var containerBuilder = new ContainerBuilder();
                containerBuilder.RegisterInstance(configuration);
                containerBuilder.Update(_container);
            }

            // Runs synchronously, before the copy, and reads the original source path rather than
            // the temp copy.
            DatabaseMigration(configuration, cancellationToken);

            using (ActivityScope.Start(ManicTimeConstants.CopyDatabaseActivityName, null))
            {
                // Progress is measured against the source file's length in bytes, scaled by the
                // copy weight.
                var progress = _progressReport.GetReporter(new FileInfo(_sourceDatabasePath).Length, ManicTimeConstants.DatabaseCopyProgressWeight);

                // The copy destination lives in the temp folder, so the folder has to exist before
                // copying.
                if (!Directory.Exists(appSettings.GetTempDataFolder()))
                    Directory.CreateDirectory(appSettings.GetTempDataFolder());

                await FileHelper
                    .CopyAsync(_sourceDatabasePath, _sourceDatabaseCopyPath, true, progress, cancellationToken)
                    .ConfigureAwait(false);
            }

            // Stops before any settings are changed if cancellation came in during the copy.
            cancellationToken.ThrowIfCancellationRequested();

            // Removes any leftover file at the temp target path before a connection string is
            // built for it.
            if (File.Exists(_targetBackupDatabasePath))
                File.Delete(_targetBackupDatabasePath);

            var connectionString = _sqliteConnectionStringFactory.Create(_targetBackupDatabasePath, "", true);

            // Creating the updater ignores the cancellation token; only the save below honours it.
            var settingsUpdater = await _appSettings
                .CreateGlobalSettingsUpdaterAsync(CancellationToken.None)
                .ConfigureAwait(false);

            using (settingsUpdater)
            {
                // Provider and connection string are saved together, so the settings now point at
                // the temp target file.
                settingsUpdater.Set(ManicTimeConstants.DatabaseProviderPropertyName, ManicTimeConstants.SqliteDatabaseProviderName);
                settingsUpdater.Set(ManicTimeConstants.DatabaseConnectionPropertyName, connectionString);
                await settingsUpdater.SaveAsync(cancellationToken).ConfigureAwait(false);
            }

            return StartupServiceStartResult.Finish;
        }

        private void DatabaseMigration(MigrateConfiguration configuration, CancellationToken cancellationToken)
        {
            var settings = new DatabaseMigrationSettings(configuration.SourceDatabasePath, configuration.DatabasePassword);

            DatabaseMigrator.MoveTrackings(settings, cancellationToken);
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            // If the migration did not complete, no file is moved or deleted; only progress
            // completion is reported.
            if (MigrationResult.Completed)
            {
                var appSettings = _appSettings.GlobalSettingsSnapshot();

                MigratorLogger.Log(new ConsoleEntry.Info(Resources.LogMigrationEnded));

                // File.Move without overwrite throws when the destination exists, so an existing
                // target is deleted first.
                if (File.Exists(_targetDatabasePath))
                    File.Delete(_targetDatabasePath);
                File.Move(_targetBackupDatabasePath, _targetDatabasePath);

                // The source is deleted only when no database file name is configured; a
                // configured name keeps the file.
                if (string.IsNullOrEmpty((string)appSettings.GetValue(ManicTimeConstants.DatabaseFileNamePropertyName)))
                {
                    MigratorLogger.Log(new ConsoleEntry.Info(Resources.LogSourceDatabaseRemoved));
                    File.Delete(_sourceDatabasePath);
                }

                MigratorLogger.Log(new ConsoleEntry.Info(Resources.LogMigrationFinished));
            }

            // Reported whether or not the migration completed.
            _progressReport.ReportCompleted();
            return Task.FromResult(true);
        }

        private string GetTempFileName(string fileName)
        {
            // The extension is appended to the handler's name; for a handler result of "X", the
            // path ends in "X" plus the temp extension.
            return _tempFileHandler.GetTempFileName(fileName) + ManicTimeConstants.TempFileExtension;
        }
    }
}
