/*
 * Adds the migrate command's startup services to a registry in a fixed order, from configuration,
 * through storage configuration and database initialization, to migration, and returns the
 * registry that the chained Add calls yield.
 */
using Oblatix.ManicTime.Shared.StartupServices;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    public static class MigrateCommandStartupServiceRegistryExtensions
    {
        public static IStartupServiceRegistry AddMigrateCommandStartupServices(this IStartupServiceRegistry startupServiceRegistry) => startupServiceRegistry
                .Add<MigrateConfigurationStartupService>()
                .Add<Shared.Storage.StorageConfigurationService>()
                .Add<Shared.Storage.DatabaseInitialization.DatabaseInitializationService>()
                .Add<MigrationStartupService>();
    }
}
