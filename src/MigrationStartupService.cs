/*
 * Sets up a migration that copies data from a source database into the target store. The
 * constructor stores the target databases, settings and progress reporter, builds the source
 * reader from the configured path and password, and opens the SQL database at a path resolved from
 * global settings and the data folder. The two apply helpers read from that same source reader.
 * Each folds its result into a DynamicSettings value that the caller passes by ref, and each runs
 * inside an activity scope.
 */
using System.Linq;
using System.Threading;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.DeviceInformation;
using Oblatix.ManicTime.Shared.StartupServices;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.PinnedTags;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagShortcuts;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using Shared.Storage;
using Shared.Storage.AppSettings;
using Shared.Storage.Databases.Sql;
using Shared.Storage.QuickBooksSettings;
using Shared.Storage.Sqlite;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timesheets;

internal partial class
    MigrationStartupService : IStartupService
{
    /// <summary>
    /// Every field is readonly and assigned once in the constructor, so the service's collaborators
    /// cannot be swapped after construction.
    /// </summary>
    private readonly TargetCoreDatabase targetCoreDatabase;
    private readonly IDeviceInfoReader deviceInfoReader;
    private readonly ISqlDatabase sqlDatabase;
    private readonly ITimelineService timelineService;
    private readonly IChangeLogEntityKeyIndexDatabase changeLogKeyIndexDatabase;
    private readonly GlobalAppSettings globalAppSettings;
    private readonly ProgressReport progressReport;
    private readonly StatisticsDatabase statisticsDatabase;
    private readonly TimesheetDatabase timesheetDatabase;
    private readonly LastActiveTagDatabase lastActiveTagDatabase;
    private readonly RecentSearchesDatabase recentSearchesDatabase;
    private readonly QuickBooksSettingsDatabase quickBooksSettingsDatabase;
    private readonly SettingsDatabase settingsDatabase;
    private readonly TagSourceInstanceDatabase tagSourceInstanceDatabase;
    private readonly TagCombinationListDatabase tagCombinationListDatabase;
    /// <summary>
    /// Protects the secrets, such as server tokens, that the migration writes.
    /// </summary>
    private readonly MigrationContext protector;
    /// <summary>
    /// Shared by both apply helpers, so tag shortcuts and pinned tags come from the same source
    /// database.
    /// </summary>
    private readonly SourceDatabaseReader sourceDatabaseReader;

    /// <summary>
    /// The timelines' share of the progress, in percent; kept as a double, as the progress reporter
    /// takes its weight.
    /// </summary>
    private const double timelinesProgressShare = 95d;

    /// <summary>
    /// Several arguments are stored under different names: newTargetDatabase becomes
    /// targetCoreDatabase, entityKeyIndexDatabase becomes changeLogKeyIndexDatabase, and
    /// migrationContext becomes protector.
    /// </summary>
    public MigrationStartupService(
        MigrateConfiguration configuration,
        SqliteSqlDatabaseProvider sqlDatabaseProvider,
        TargetCoreDatabase newTargetDatabase,
        IDeviceInfoReader deviceInfoReader,
        ITimelineService timelineService,
        IChangeLogEntityKeyIndexDatabase entityKeyIndexDatabase,
        GlobalAppSettings globalAppSettings,
        ProgressReport progressReport,
        StatisticsDatabase statisticsDatabase,
        TimesheetDatabase timesheetDatabase,
        LastActiveTagDatabase lastActiveTagDatabase,
        RecentSearchesDatabase recentSearchesDatabase,
        QuickBooksSettingsDatabase quickBooksSettingsDatabase,
        SettingsDatabase settingsDatabase,
        TagSourceInstanceDatabase tagSourceInstanceDatabase,
        TagCombinationListDatabase tagCombinationListDatabase,
        MigrationContext migrationContext)
    {
        targetCoreDatabase = newTargetDatabase;
        this.deviceInfoReader = deviceInfoReader;
        this.timelineService = timelineService;
        changeLogKeyIndexDatabase = entityKeyIndexDatabase;
        this.globalAppSettings = globalAppSettings;
        this.progressReport = progressReport;
        this.statisticsDatabase = statisticsDatabase;
        this.timesheetDatabase = timesheetDatabase;
        this.lastActiveTagDatabase = lastActiveTagDatabase;
        this.recentSearchesDatabase = recentSearchesDatabase;
        this.quickBooksSettingsDatabase = quickBooksSettingsDatabase;
        this.settingsDatabase = settingsDatabase;
        this.tagSourceInstanceDatabase = tagSourceInstanceDatabase;
        this.tagCombinationListDatabase = tagCombinationListDatabase;
        protector = migrationContext;
        this.configuration = configuration;

        // The reader is built from the configured source path and password when the service is
        // constructed, so they are fixed for the life of this service.
        sourceDatabaseReader = SourceDatabaseReader.Instantiate(configuration.SourceDatabasePath, configuration.DatabasePassword);

        // The setting is read from a snapshot of the global settings taken here, so a later change
        // to that setting does not move this database. The value is then resolved against the
        // configured data folder.
        sqlDatabase =
            sqlDatabaseProvider.Instantiate(
                DatabasePath.Resolve(
                    globalAppSettings.GlobalSettingsSnapshot().Get<string>(StringTable.Get(20442)),
                    configuration.DataFolder));
    }

    /// <summary>
    /// Takes the settings by ref because Set's result is assigned back to the parameter, which
    /// updates the caller's variable. A caller must use that variable afterwards, not an earlier
    /// copy.
    /// </summary>
    private void ApplyTagShortcuts(ref DynamicSettings dynamicSettings, CancellationToken cancellationToken)
    {
        // The using block disposes the scope when the block ends, including when the conversion
        // throws or is cancelled.
        using (ActivityScope.Start(StringTable.Get(20416), null))
        {
            var tagShortcuts = TagShortcutConverter.GetTagShortcuts(sourceDatabaseReader, cancellationToken);
            // An empty result leaves the settings as they were, so any value already stored under
            // that key is not replaced by an empty collection.
            if (tagShortcuts.Any())
            {
                dynamicSettings = dynamicSettings.Set(StringTable.Get(20465), tagShortcuts);
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as ApplyTagShortcuts, but its guard differs. It skips only a null
    /// result, so an empty pinned-tag collection is still written and replaces any value already
    /// stored.
    /// </summary>
    private void ApplyPinnedTags(ref DynamicSettings dynamicSettings, CancellationToken cancellationToken)
    {
        using (ActivityScope.Start(StringTable.Get(20378), null))
        {
            // The cancellation token is passed through, so a cancelled migration can stop the read
            // partway.
            var pinnedTags = sourceDatabaseReader.ReadPinnedTags(cancellationToken);
            if (pinnedTags != null)
            {
                dynamicSettings = dynamicSettings.Set(StringTable.Get(20365), pinnedTags);
            }
        }
    }
}
