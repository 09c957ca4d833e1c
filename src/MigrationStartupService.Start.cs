/*
 * Moves a source database into the target stores during startup. StartAsync fills a MigrationInfo
 * with paths, the local serial number and server addresses, commits the environment document in
 * its own transaction, then runs the phases in a fixed order; later phases receive what earlier
 * ones put into MigrationInfo, such as timeline keys and the source-to-target timeline map. Each
 * timeline is built as a list of Change objects whose entity ids come from a RandomSequence and
 * whose revisions count up, then written in one transaction together with its key index and
 * change-log bounds. Tag source instances are saved first, and their new ids feed the cache
 * documents and the last-viewed setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using Newtonsoft.Json;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage.Databases;
using Shared.Storage.QuickBooksSettings;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

internal partial class MigrationStartupService : IStartupService
{
    /// <summary>
    /// Shared by all instances; its StartPerformance scopes time each migration phase.
    /// </summary>
    private static readonly Oblatix.ManicTime.Client.Win.Logging.Logger Log = new Oblatix.ManicTime.Client.Win.Logging.Logger();

    private readonly MigrateConfiguration configuration;

    /// <summary>
    /// Migrates the timelines, then the settings and the tag sources, and marks the migration
    /// completed only when every step went through.
    /// </summary>
    public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
    {
        // Source and target share the data folder and differ only in database file name;
        // LocalSerialNumber stays null when the source returns no database settings.
        var migrationInfo = new MigrationInfo
        {
            SourcePath = configuration.DataFolder,
            SourceDatabaseFileName = Path.GetFileName(configuration.SourceDatabasePath),
            TargetPath = configuration.DataFolder,
            TargetDatabaseFileName = MigrateConfigurationStartupService.TargetDatabaseName,
            LocalSerialNumber = sourceDatabaseReader.GetDatabaseSettings(cancellationToken)?.DatabaseId
        };
        // Filled before any timeline is migrated, so it is already present when migrationInfo is
        // handed to the timeline plug-in rules.
        migrationInfo.ServerTimelineAddresses.AddRange(sourceDatabaseReader.GetServerAddresses(cancellationToken));

        // This transaction commits on its own, so a failure in a later phase does not undo the
        // environment document.
        using (var transaction = await timelineService.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
        {
            await targetCoreDatabase.CreateEnvironmentDocumentAsync(transaction, deviceInfoReader.GetDeviceName(), cancellationToken).ConfigureAwait(false);
            await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
        }

        // The timeline phase runs first because it fills TimelineKeys and
        // SourceTimelineIdToTargetTimelineMap, which the later phases receive through
        // migrationInfo.
        await MigrateTimelinesAsync(migrationInfo, cancellationToken).ConfigureAwait(false);
        await MigrateSettingsAsync(migrationInfo, cancellationToken).ConfigureAwait(false);
        await MigrateTagSourcesAsync(migrationInfo, cancellationToken).ConfigureAwait(false);

        // Reached only when no phase threw; an exception leaves Completed as it was.
        MigrationResult.Completed = true;
        return StartupServiceStartResult.Finish;
    }

    /// <summary>
    /// Each source timeline that its plug-in rules accept becomes a target timeline with a change
    /// log of one change per folder, group, group list and activity. Progress counts timelines.
    /// </summary>
    private async Task MigrateTimelinesAsync(MigrationInfo migrationInfo, CancellationToken cancellationToken)
    {
        using (Log.StartPerformance("Timelines"))
        {
            // Materialized once so its length can size the progress reporter.
            var sourceTimelines = OrderTimelines(sourceDatabaseReader.GetSourceTimelines(cancellationToken)).ToArray();
            // The reporter covers timelinesProgressShare percent of the whole, with one unit per
            // source timeline.
            var progress = progressReport.GetReporter(sourceTimelines.Length, timelinesProgressShare);
            // Application activity ids are kept across timelines: activities of later timelines
            // refer to them.
            var activityIds = new Dictionary<int, int>();

            for (var i = 0; i < sourceTimelines.Length; i++)
            {
                var sourceTimeline = sourceTimelines[i];
                // A false result skips the timeline; the out values give the target key, source
                // address, schema name and properties used below.
                if (TimelinePluginsHelper.MigrateTargetValues(sourceTimeline, sourceTimeline.Key, migrationInfo, out var timelineKey, out var sourceAddress, out var schemaName, out var properties))
                {
                    var viewTimeline = new ViewTimeline
                    {
                        TimelineId = sourceTimeline.TimelineId,
                        TimelineKey = timelineKey,
                        SchemaName = schemaName,
                        BaseSchemaName = sourceTimeline.GenericTypeName,
                        DisplayName = sourceTimeline.DisplayName,
                        DisplayOrder = sourceTimeline.DisplayOrder,
                        SourceType = sourceTimeline.SourceTypeName,
                        SourceAddress = sourceAddress,
                        UpdateInterval = sourceTimeline.UpdateInterval,
                        Properties = properties
                    };
                    // The change-log schema is looked up by the schema name the plug-in rules
                    // chose, not by the source's own type.
                    await MigrateTimelineAsync(sourceTimeline, viewTimeline, ChangeLogSchemas.Get(schemaName), activityIds, cancellationToken).ConfigureAwait(false);

                    // Recorded only after MigrateTimelineAsync has committed, so a timeline whose
                    // write throws never enters these maps.
                    migrationInfo.TimelineKeys[sourceTimeline.TimelineId] = timelineKey;
                    migrationInfo.SourceTimelineIdToTargetTimelineMap[sourceTimeline.TimelineId] = viewTimeline;
                }

                // Skipped timelines count too; e.g. with 4 timelines, finishing the second reports
                // 2 of 4 units of the share.
                progress(i + 1);
            }
        }
    }

    /// <summary>
    /// The id and name maps live for one timeline only, while activityIds is carried over from
    /// earlier timelines.
    /// </summary>
    private async Task MigrateTimelineAsync(SourceTimeline sourceTimeline, ViewTimeline viewTimeline, ChangeLogSchema schema, Dictionary<int, int> activityIds, CancellationToken cancellationToken)
    {
        var timelineKey = viewTimeline.TimelineKey;
        var folderIdMap = new Dictionary<int, int>();
        var groupIdMap = new Dictionary<int, int>();
        var activityNames = new Dictionary<int, string>();
        var groupKeys = new Dictionary<string, int>();

        // The fixed folders and groups of the document and computer usage logs come first; the
        // activities continue their entity ids and revisions.
        var changes = new List<Change>(ReadChangeLogs(timelineKey, schema, folderIdMap, groupIdMap, activityNames, groupKeys, cancellationToken));
        // Seeded with the highest entity id already read, so ids of the built changes come after
        // those of the fixed entries; stays null when nothing was read.
        var randomSequence = changes.Any() ? new RandomSequence(changes.Max(change => change.EntityId)) : null;
        // The two new dictionaries start empty for this call, while folderIdMap, groupIdMap,
        // activityNames and groupKeys carry what ReadChangeLogs recorded.
        changes.AddRange(BuildChanges(
            timelineKey,
            schema,
            sourceDatabaseReader.GetSourceActivities(sourceTimeline.TimelineId, cancellationToken).ToArray(),
            folderIdMap,
            groupIdMap,
            new Dictionary<int, int>(),
            activityNames,
            groupKeys,
            new Dictionary<string, int>(),
            activityIds,
            randomSequence,
            changes.Count,
            cancellationToken));

        // Timeline creation, its changes, key index, sequences and change-log bounds commit
        // together or not at all.
        using (var transaction = await timelineService.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
        {
            await timelineService.CreateTimelineAsync(transaction, timelineKey, schema.Name, viewTimeline, cancellationToken).ConfigureAwait(false);
            // Written in list order, so the fixed folders and groups are stored before the
            // activities.
            foreach (var change in changes)
                await WriteChangeAsync(transaction, timelineKey, change, cancellationToken).ConfigureAwait(false);

            // CreateEntityKey can give null; only non-null keys are indexed.
            await changeLogKeyIndexDatabase.AddAsync(transaction, timelineKey, changes.Select(change => CreateEntityKey(change, schema)).Where(key => key != null), cancellationToken).ConfigureAwait(false);

            // With no changes, the change log is written back without touching its bounds or
            // sequences.
            var changeLog = await targetCoreDatabase.GetChangeLogAsync(transaction, timelineKey, cancellationToken).ConfigureAwait(false);
            if (changes.Any())
            {
                // First and last come from list position, not from the smallest and largest ids.
                changeLog.FirstSequence = changes.First().Id;
                changeLog.LastSequence = changes.Last().Id;
                // The version is the highest InternalVersion, which CreateChange sets equal to the
                // revision.
                changeLog.Version = changes.Max(change => change.InternalVersion);
                // Sequence names are the key plus a suffix, e.g. key "abc" gives "abc.EntityId"
                // and "abc.Revision", holding the highest entity id and revision used.
                await targetCoreDatabase.SetSequenceAsync(transaction, timelineKey + EntityIdSequenceSuffix, changes.Max(change => change.EntityId), cancellationToken).ConfigureAwait(false);
                await targetCoreDatabase.SetSequenceAsync(transaction, timelineKey + RevisionSequenceSuffix, changeLog.Version, cancellationToken).ConfigureAwait(false);
            }

            await targetCoreDatabase.UpdateChangeLogAsync(transaction, changeLog, cancellationToken).ConfigureAwait(false);
            await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
        }
    }

    private const string EntityIdSequenceSuffix = ".EntityId";
    private const string RevisionSequenceSuffix = ".Revision";

    /// <summary>
    /// Stores the change row and its entity values as the row's content; returns the size of the
    /// content.
    /// </summary>
    private async Task<int> WriteChangeAsync(IDatabaseTransaction transaction, string changeLogKey, Change change, CancellationToken cancellationToken)
    {
        // The sequence returned for the change row is used as the id of both rows below.
        var sequence = await timelineService.AddChangeAsync(transaction, changeLogKey, change, cancellationToken).ConfigureAwait(false);
        // Entity values are stored as UTF-8 JSON.
        var content = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(change.EntityValues));
        await targetCoreDatabase.CreateContentRowAsync(transaction, changeLogKey, sequence, content, cancellationToken).ConfigureAwait(false);
        // The same sequence is passed for both ids of the change row.
        await targetCoreDatabase.CreateChangeRowAsync(transaction, changeLogKey, sequence, sequence, cancellationToken).ConfigureAwait(false);
        return content.Length;
    }

    /// <summary>
    /// Tag shortcuts, pinned tags, the timer duration and the servers, saved as settings.
    /// </summary>
    private async Task MigrateFoldersSettingsAsync(MigrationInfo migrationInfo, CancellationToken cancellationToken)
    {
        using (Log.StartPerformance("Settings"))
        {
            // All parts are gathered into one settings object through ref calls, and one save
            // stores them together.
            var settings = new DynamicSettings();
            ApplyTagShortcuts(ref settings, cancellationToken);
            ApplyPinnedTags(ref settings, cancellationToken);
            ApplyDynamicSettings(ref settings, cancellationToken);
            ApplyMigrationInfo(migrationInfo, ref settings, cancellationToken);
            await settingsDatabase.SaveAsync(settings, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The recent searches and the QuickBooks export settings, each only when the source has them.
    /// </summary>
    private async Task MigrateAnalysisUserSettingsAsync(CancellationToken cancellationToken)
    {
        using (Log.StartPerformance("Analysis"))
        {
            // A null result means the source has no recent searches, and nothing is saved.
            var recentSearches = sourceDatabaseReader.GetRecentSearches(cancellationToken);
            if (recentSearches != null)
                await recentSearchesDatabase.SaveAsync(new RecentSearches(recentSearches.Searches), cancellationToken).ConfigureAwait(false);

            var quickBooksExportSettings = sourceDatabaseReader.GetQuickBooksExportSettings(cancellationToken);
            if (quickBooksExportSettings != null)
                await quickBooksSettingsDatabase.SaveAsync(new QuickBooksExportSettings(quickBooksExportSettings.CompanyFile, quickBooksExportSettings.EmployeeName), cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Tag source instances get new ids; their caches follow under those ids, and so does the
    /// last viewed tag source.
    /// </summary>
    private async Task MigrateTagSourcesAsync(MigrationInfo migrationInfo, CancellationToken cancellationToken)
    {
        using (Log.StartPerformance("Tag sources"))
        {
            // Maps each source tag source instance id to the id the target assigns on save.
            var tagSourceInstanceIdMap = new Dictionary<int, int>();
            foreach (var tagSourceInstance in TagSourceHelper.CreateTagSourceInstanceDocuments(sourceDatabaseReader, migrationInfo, cancellationToken))
            {
                // The saved document's id, not the one sent, is what later documents must refer
                // to.
                var saved = await tagSourceInstanceDatabase.SaveAsync(tagSourceInstance.Item2, cancellationToken).ConfigureAwait(false);
                tagSourceInstanceIdMap[tagSourceInstance.Item1] = saved.TagSourceInstanceId;
            }

            // Caches are built only after every instance is saved, because they need the complete
            // id map.
            foreach (var tagCombinationList in TagSourceHelper.CreateTagSourceInstanceCacheDocuments(sourceDatabaseReader, tagSourceInstanceIdMap, cancellationToken))
                await tagCombinationListDatabase.SaveAsync(tagCombinationList, cancellationToken).ConfigureAwait(false);

            // Saved only when a last-viewed id was set and that instance was migrated; e.g. a
            // last-viewed id 7 with no 7 in the map saves nothing. The new settings object holds
            // only this key.
            if (migrationInfo.LastViewedTagSourceId.HasValue && tagSourceInstanceIdMap.TryGetValue(migrationInfo.LastViewedTagSourceId.Value, out var lastViewedTagSourceId))
                await settingsDatabase.SaveAsync(new DynamicSettings().Set(SettingKeys.LastViewedTagSource, lastViewedTagSourceId), cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Stores the source id that MigrateTagSourcesAsync later translates through its instance id
    /// map.
    /// </summary>
    private static void SetLastViewedTagSource(MigrationInfo migrationInfo, int? lastViewedTagSourceId)
    {
        migrationInfo.LastViewedTagSourceId = lastViewedTagSourceId;
    }

    /// <summary>
    /// A group missing from this batch is fine only when an earlier batch already mapped it. A
    /// group whose folder cannot be added keeps no folder; a group with the key of one already
    /// added maps onto it and emits no change.
    /// </summary>
    private bool TryAddGroup(
        string timelineKey,
        ChangeLogSchema schema,
        int groupId,
        Dictionary<int, int> folderIdMap,
        Dictionary<int, int> groupIdMap,
        Dictionary<int, string> activityNames,
        Dictionary<int, SourceGroup> groups,
        Dictionary<int, SourceFolder> folders,
        List<Change> changes,
        Dictionary<string, int> groupKeys,
        ref RandomSequence randomSequence,
        ref int revision)
    {
        // Not in this batch: true only when an earlier call or batch already mapped it.
        if (groups.TryGetValue(groupId, out var group) == false)
            return groupIdMap.ContainsKey(groupId);

        // The group is copied without its folder, so FolderId below is null and folderIdMap is not
        // read for it.
        if (group.FolderId.HasValue && TryAddFolder(timelineKey, group.FolderId.Value, folderIdMap, folders, changes, ref randomSequence, ref revision) == false)
            group = group.WithoutFolder();

        // Removing the group makes a second call for the same id fall into the first branch and
        // return true through groupIdMap.
        groups.Remove(groupId);
        // Set even for groups merged into an existing one, so nameless activities of this group
        // still get its name.
        activityNames[groupId] = group.DisplayName;

        // E.g. groups 5 and 9 both keyed "k": 5 gets a new entity id, 9 maps onto it, and no
        // change or revision is spent.
        if (group.Key != null && groupKeys.TryGetValue(group.Key, out var existingGroupId))
        {
            groupIdMap[groupId] = existingGroupId;
            return true;
        }

        // The sequence advances before each change, and through ref the caller sees it; revision
        // is pre-incremented, so with revision 10 this change gets 11.
        randomSequence = randomSequence.Next();
        var change = CreateChange(randomSequence, EntityTypes.Group, ++revision, new EntityValues
        {
            ["Name"] = group.DisplayName,
            ["Key"] = group.Key,
            ["Color"] = group.Color,
            ["SkipColor"] = group.SkipColor,
            ["FolderId"] = group.FolderId.HasValue ? folderIdMap[group.FolderId.Value] : (int?)null,
            ["Icon16"] = group.Icon16,
            ["Icon32"] = group.Icon32,
            ["TextData"] = group.TextData,
            ["DeleteWhenNotUsed"] = group.DeleteWhenNotUsed
        });
        // The group's target id is the change's entity id, so activities and group lists refer to
        // it.
        changes.Add(change);
        groupIdMap[groupId] = change.EntityId;
        if (group.Key != null)
            groupKeys[group.Key] = change.EntityId;

        return true;
    }

    /// <summary>
    /// Null when the activity's group or group list has no entity in the target. An activity
    /// without a name of its own takes its group's name; its text data values are added, related
    /// activity ids mapped.
    /// </summary>
    private static EntityValues CreateActivityEntityValues(
        string timelineKey,
        SourceActivity activity,
        Dictionary<int, string> activityNames,
        Dictionary<int, int> groupIdMap,
        Dictionary<int, int> groupListIdMap,
        Dictionary<int, int> activityIds)
    {
        // An activity whose group or group list was never mapped is dropped by the caller
        // receiving null.
        if (activity.GroupId.HasValue && groupIdMap.ContainsKey(activity.GroupId.Value) == false)
            return null;
        if (activity.GroupListId.HasValue && groupListIdMap.ContainsKey(activity.GroupListId.Value) == false)
            return null;

        var values = new EntityValues
        {
            ["Name"] = activity.DisplayName ?? (activity.GroupId.HasValue ? activityNames.GetValueOrDefault(activity.GroupId.Value) : null),
            ["StartTime"] = activity.StartTime,
            ["EndTime"] = activity.EndTime,
            ["GroupId"] = activity.GroupId.HasValue ? groupIdMap[activity.GroupId.Value] : (int?)null,
            ["GroupListId"] = activity.GroupListId.HasValue ? groupListIdMap[activity.GroupListId.Value] : (int?)null
        };
        // Values are assigned by indexer, so a text data key equal to one set above replaces it.
        foreach (var value in SourceEntityTextDataHelper.GetMappedValuesFromTextData(activity.TextData, activityIds))
            values[value.Key] = value.Value;
        return values;
    }

    /// <summary>
    /// The list's groups are given by their target ids, in the list's order.
    /// </summary>
    private static EntityValues CreateGroupListEntityValues(SourceGroupList groupList, Dictionary<int, int> groupIdMap)
    {
        return new EntityValues
        {
            ["GroupIds"] = groupList.GroupIds.Select(groupId => groupIdMap[groupId]).ToArray(),
            ["Name"] = groupList.Name,
            ["Color"] = groupList.Color,
            ["DeleteWhenNotUsed"] = groupList.DeleteWhenNotUsed
        };
    }

    private static EntityValues CreateFolderEntityValues(string timelineKey, SourceFolder folder)
    {
        return new EntityValues
        {
            ["Name"] = folder.DisplayName,
            ["Key"] = folder.Key,
            ["Color"] = folder.Color
        };
    }

    /// <summary>
    /// The change's entity takes the sequence's value as its id.
    /// </summary>
    private static Change CreateChange(RandomSequence randomSequence, string entityName, int revision, EntityValues entityValues)
    {
        // EntityRevision and InternalVersion get the same value, so the change log's version
        // equals its highest revision.
        return new Change
        {
            EntityId = randomSequence.Value,
            EntityName = entityName,
            EntityRevision = revision,
            InternalVersion = revision,
            EntityValues = entityValues
        };
    }
}
