/*
 * Registers with Autofac the services the migrator resolves: the application and startup
 * controllers, the device-info reader, a settings snapshot, the SQLite-backed document and
 * timeline storage, and the per-feature databases for timesheets, tags, statistics and searches.
 * Registrations without a lifetime use Autofac's default, so each resolve creates a new instance.
 * ProgressReport is the one exception and is shared.
 */
using Autofac;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.DeviceInformation;
using Oblatix.ManicTime.Shared.StartupServices;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using Shared.Storage.AppSettings;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.DocumentDb;
using Shared.Storage.QuickBooksSettings;
using Shared.Storage.Sqlite;
using Shared.Storage.Sqlite.DocumentDb;
using Shared.Storage.Sqlite.Sequences;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timesheets;

namespace ManicTime.Client.Win.Migrator
{
    /// <summary>
    /// Registering this module on a ContainerBuilder makes Autofac call Load, which adds all of the
    /// registrations below.
    /// </summary>
    public class MigratorModule : Module
    {
        /// <inheritdoc />
        protected override void Load(ContainerBuilder builder)
        {
            // Main
            builder.RegisterType<ApplicationController>();
            builder.RegisterType<StartupServiceController>();
            builder.RegisterType<DeviceInfoReader>().As<IDeviceInfoReader>();

            // Settings
            builder.Register<IGlobalAppSettingsSnapshot>(_ => _.Resolve<GlobalAppSettings>().GlobalSettingsSnapshot());
            builder.RegisterType<SettingsDatabase>();

            // The lambda resolves both constructor arguments from the container. With the default
            // lifetime, each resolve builds a new SqlDocumentDatabase.
            builder.Register(_ => new SqlDocumentDatabase(
                _.Resolve<SqliteDocumentDatabaseProvider>(),
                _.Resolve<SqliteSequence>()
            ));

            // A type mapped with As<I>() is resolvable only through that interface, not by its
            // concrete class.
            builder.RegisterType<SqliteConnectionStringFactory>().As<ISqliteConnectionStringFactory>();
            builder.RegisterType<SqlTimelineDatabaseProvider>().As<ISqlTimelineDatabaseProvider>();
            builder.RegisterType<TimelineService>().As<ITimelineService>();
            builder.RegisterType<ChangeLogEntityKeyIndexDatabase>().As<IChangeLogEntityKeyIndexDatabase>();

            builder.RegisterType<TargetCoreDatabase>();

            builder.RegisterType<TimesheetDatabase>();
            builder.RegisterType<QuickBooksSettingsDatabase>();

            builder.RegisterType<TagSourceInstanceDatabase>();
            builder.RegisterType<ProtectedStringCipher>().As<MigrationContext>();

            builder.RegisterType<TagCombinationListDatabase>();

            builder.RegisterType<StatisticsDatabase>();

            builder.RegisterType<RecentSearchesDatabase>();
            builder.RegisterType<LastActiveTagDatabase>();

            // SingleInstance gives one object for the container's lifetime, so every component
            // that takes ProgressReport gets the same instance.
            builder.RegisterType<ProgressReport>().SingleInstance();
        }

    }
}
