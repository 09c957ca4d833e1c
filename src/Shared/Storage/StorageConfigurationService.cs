/*
 * Startup service that reads one global settings snapshot and rejects any database provider other
 * than SQLite. It then passes the stored connection string to the SQLite provider, whose Configure
 * opens the connection at once. StartAsync must therefore run before any transaction begins, and
 * StopAsync closes the connection.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage.Sqlite;

namespace Shared.Storage
{
    /// <summary>
    /// Opens the database the global settings name and closes it when the run stops.
    /// </summary>
    public class StorageConfigurationService : IStartupService
    {
        private readonly GlobalAppSettings appSettings;
        private readonly ISqliteDatabaseProvider databaseProvider;

        public StorageConfigurationService(GlobalAppSettings appSettings, ISqliteDatabaseProvider databaseProvider)
        {
            this.appSettings = appSettings;
            this.databaseProvider = databaseProvider;
        }

        public Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            // Both the provider name and the connection string come from this one snapshot.
            var snapshot = appSettings.GlobalSettingsSnapshot();
            var providerName = snapshot.Get<string>(ManicTimeConstants.DatabaseProviderPropertyName);
            // A missing name is null and also fails this test. The message then ends with an empty
            // name.
            if (providerName != ManicTimeConstants.SqliteDatabaseProviderName)
                throw new InvalidOperationException("Unsupported database provider: " + providerName);

            databaseProvider.Configure(snapshot.Get<string>(ManicTimeConstants.DatabaseConnectionPropertyName));
            return Task.FromResult(StartupServiceStartResult.Finish);
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            databaseProvider.Close();
            return Task.CompletedTask;
        }
    }
}
