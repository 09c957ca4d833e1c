/*
 * Turns a batch of source activities into change-log entries for one timeline, adding the groups,
 * group lists and folders those activities depend on. BuildChanges reads from the source only the
 * group lists, groups and folders whose ids are not yet in the id maps. It then walks the
 * activities in order and adds each activity's dependencies before the activity itself, so the
 * activity's change follows the changes of the entities it refers to. The id maps, key
 * dictionaries and activity ids belong to the caller and are updated in place, so later batches
 * reuse entities created here. Each change takes the next random sequence value and the next
 * revision number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.StartupServices;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using Shared.Storage;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timelines.ChangeLogs.Schema;

internal partial class MigrationStartupService : IStartupService
{
    private Change[] BuildChanges(
        string timelineKey,
        ChangeLogSchema schema,
        SourceActivity[] actives,
        Dictionary<int, int> folderIdMap,
        Dictionary<int, int> groupIdMap,
        Dictionary<int, int> groupListIdMap,
        Dictionary<int, string> activityNames,
        Dictionary<string, int> groupKeys,
        Dictionary<string, int> groupListKeys,
        Dictionary<int, int> activityIds,
        RandomSequence randomSequence,
        int revision,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        // Group lists already mapped by an earlier batch are not read again; TryAddGroupList
        // resolves them through groupListIdMap.
        var activityGroupIds = actives
            .Where(x => x.GroupListId.HasValue)
            .Select(x => x.GroupListId.Value)
            .Distinct()
            .Where(x => groupListIdMap.ContainsKey(x) == false)
            .ToArray();

        var groupLists = new Dictionary<int, SourceGroupList>();

        if (activityGroupIds.Any())
        {
            // Ids the reader returns nothing for stay out of groupLists. Activities using them are
            // later skipped, because TryAddGroupList returns false for an id that is neither
            // loaded nor mapped.
            sourceDatabaseReader.ReadGroupLists(activityGroupIds, cancellationToken).Each(x => groupLists[x.GroupListId] = x);

            var unreadActivityGroupIds = activityGroupIds.Where(activityGroupId => groupLists.ContainsKey(activityGroupId) == false).ToArray();
            if (unreadActivityGroupIds.Any())
                Console.WriteLine(
                    $"Group lists not found, skipping them and their activities (ids: {string.Join(", ", unreadActivityGroupIds)}).");
        }

        cancellationToken.ThrowIfCancellationRequested();

        // Groups are needed both by activities directly and as members of loaded group lists, so
        // both sources are merged before reading. For example, an activity with group 3 and a list
        // holding groups 3 and 5 lead to one read of {3, 5}.
        var actualActivityGroupsIds = actives
            .Where(x => x.GroupId.HasValue)
            .Select(x => x.GroupId.Value).Concat(groupLists.Values.SelectMany(x => x.GroupIds))
            .Distinct()
            .Where(x => groupIdMap.ContainsKey(x) == false)
            .ToArray();

        var groups = new Dictionary<int, SourceGroup>();

        if (actualActivityGroupsIds.Any())
        {
            sourceDatabaseReader.ReadGroups(actualActivityGroupsIds, cancellationToken)
                .Each(x => groups[x.GroupId] = x);

            var unreadActivityGroupIds =
                actualActivityGroupsIds.Where(activityGroupId => groups.ContainsKey(activityGroupId) == false).ToArray();
            if (unreadActivityGroupIds.Any())
                Console.WriteLine(
                    $"Groups not found, skipping them and their activities (ids: {string.Join(", ", unreadActivityGroupIds)}).");
        }

        cancellationToken.ThrowIfCancellationRequested();

        // FolderId is nullable, and a null or non-positive id fails the > 0 test, so such groups
        // cause no folder to be read.
        var groupFolderIds = groups.Values
            .Where(x => x.FolderId > 0)
            .Select(x => x.FolderId.Value)
            .Distinct()
            .Where(x => folderIdMap.ContainsKey(x) == false)
            .ToArray();

        var folders = new Dictionary<int, SourceFolder>();

        if (groupFolderIds.Any())
        {
            sourceDatabaseReader.ReadFolders(groupFolderIds, cancellationToken).Each(x => folders[x.FolderId] = x);

            var unreadActivityGroupIds =
                groupFolderIds.Where(activityGroupId => folders.ContainsKey(activityGroupId) == false).ToArray();
            if (unreadActivityGroupIds.Any())
                Console.WriteLine($"Folders not found (ids: {string.Join(", ", unreadActivityGroupIds)}).");
        }

        var changes = new List<Change>();

        // Activities are handled in array order. A group list is emitted only the first time an
        // activity needs it, because TryAddGroupList removes it from groupLists once it is added
        // or matched.
        for (var i = 0; i < actives.Length; i++)
        {
            var activity = actives[i];

            // When a group or group list cannot be resolved, only this activity is skipped and the
            // loop moves on to the next one.
            if (activity.GroupId.HasValue &&
                TryAddGroup(
                    timelineKey,
                    schema,
                    activity.GroupId.Value,
                    folderIdMap,
                    groupIdMap,
                    activityNames,
                    groups,
                    folders,
                    changes,
                    groupKeys,
                    ref randomSequence,
                    ref revision) == false)
                continue;

            if (activity.GroupListId.HasValue &&
                TryAddGroupList(
                    timelineKey,
                    schema,
                    activity.GroupListId.Value,
                    folderIdMap,
                    groupIdMap,
                    groupListIdMap,
                    activityNames,
                    groupLists,
                    groups,
                    folders,
                    changes,
                    groupKeys,
                    groupListKeys,
                    ref randomSequence,
                    ref revision) == false)
                continue;

            var activityValues = CreateActivityEntityValues(
                timelineKey,
                activity,
                activityNames,
                groupIdMap,
                groupListIdMap,
                activityIds);
            // A null value set skips the activity without using a sequence value or a revision.
            if (activityValues == null)
                continue;

            // The sequence is advanced before CreateChange so each change gets a fresh value.
            // Revision is pre-incremented, so the first change in a call gets the passed revision
            // + 1.
            randomSequence = randomSequence.Next();
            var change = CreateChange(randomSequence, EntityTypes.Activity, ++revision, activityValues);
            changes.Add(change);

            // Only the application schema records the new activity entity id against the source
            // activity id.
            if (schema.Name == ChangeLogSchemas.Application.Name)
                activityIds[activity.ActivityId] = change.EntityId;
        }

        return changes.ToArray();
    }

    /// <summary>
    /// Adds the change for one group list after its member groups, or maps the list to an equal
    /// list already created. Returns false when the list or any of its groups cannot be resolved.
    /// </summary>
    private bool TryAddGroupList(
        string timelineKey,
        ChangeLogSchema schema,
        int groupListId,
        Dictionary<int, int> folderIdMap,
        Dictionary<int, int> groupIdMap,
        Dictionary<int, int> groupListIdMap,
        Dictionary<int, string> activityNames,
        Dictionary<int, SourceGroupList> groupLists,
        Dictionary<int, SourceGroup> groups,
        Dictionary<int, SourceFolder> folders,
        List<Change> changes,
        Dictionary<string, int> groupKeys,
        Dictionary<string, int> groupListKeys,
        ref RandomSequence randomSequence,
        ref int revision)
    {
        // A list that is not loaded was either never found in the source or already handled and
        // removed, so the result is whether a mapping exists for it.
        if (groupLists.TryGetValue(groupListId, out var groupList) == false)
            return groupListIdMap.ContainsKey(groupListId);

        var groupIds = groupList.GroupIds;
        for (var i = 0; i < groupIds.Length; i++)
        {
            // A single unresolvable member group rejects the whole list. Changes already added for
            // earlier members stay in changes.
            if (TryAddGroup(
                timelineKey,
                schema,
                groupIds[i],
                folderIdMap,
                groupIdMap,
                activityNames,
                groups,
                folders,
                changes,
                groupKeys,
                ref randomSequence,
                ref revision) == false)
                return false;
        }

        // The key used to find duplicates is the int array stored under the group list's key
        // property, joined with commas. Lists that produce the same key, such as "12,14", share
        // one entity.
        var groupListValues = CreateGroupListEntityValues(groupList, groupIdMap);
        var groupListKey = string.Join(",",
            groupListValues.GetValue<int[]>(schema.Entities[EntityTypes.GroupList].KeyProperty));

        // A duplicate key creates no change. The source list is pointed at the existing entity id
        // and dropped from the loaded set.
        if (groupListKeys.ContainsKey(groupListKey))
        {
            var existingGroupListId = groupListKeys[groupListKey];
            groupLists.Remove(groupList.GroupListId);
            groupListIdMap[groupList.GroupListId] = existingGroupListId;
            return true;
        }

        randomSequence = randomSequence.Next();
        var change = CreateChange(randomSequence, EntityTypes.GroupList, ++revision, groupListValues);
        changes.Add(change);
        // The key and the id mapping are both recorded, so later lists with the same key and later
        // activities with the same list resolve without a new change.
        groupListKeys[groupListKey] = change.EntityId;
        groupListIdMap[groupList.GroupListId] = change.EntityId;
        groupLists.Remove(groupList.GroupListId);

        return true;
    }

    private static bool TryAddFolder(
        string timelineKey,
        int folderId,
        Dictionary<int, int> folderIdMap,
        Dictionary<int, SourceFolder> folders,
        List<Change> changes,
        ref RandomSequence randomSequence,
        ref int revision)
    {
        // A folder that is not loaded was either never found or already added and removed, so the
        // result is whether it is already mapped.
        if (folders.TryGetValue(folderId, out var folder) == false)
            return folderIdMap.ContainsKey(folderId);

        randomSequence = randomSequence.Next();
        var change = CreateChange(randomSequence, EntityTypes.Folder, ++revision,
            CreateFolderEntityValues(timelineKey, folder));
        changes.Add(change);
        folderIdMap[folder.FolderId] = change.EntityId;
        folders.Remove(folder.FolderId);

        return true;
    }

    /// <summary>
    /// Sorts by the numeric value of the timeline type, then by timeline id, which gives a fixed
    /// order among timelines of the same type.
    /// </summary>
    private static IEnumerable<SourceTimeline> OrderTimelines(IEnumerable<SourceTimeline> sourceTimelines) =>
        sourceTimelines.OrderBy(x => (int)x.Type).ThenBy(x => x.TimelineId);

    /// <summary>
    /// Builds an index entry from the value of the change's key property. Returns null for entity
    /// types whose schema defines no key property. The change must carry an EntityRevision.
    /// </summary>
    public static EntityKeyItem CreateEntityKey(Change change, ChangeLogSchema schema)
    {
        var keyProperty = schema.Entities[change.EntityName].KeyProperty;
        if (keyProperty != null)
            return new EntityKeyItem(
                change.EntityName,
                SerializeValue(change.EntityValues[keyProperty]),
                change.EntityRevision.Value,
                change.EntityId);

        return null;
    }

    /// <summary>
    /// A group list's key is its group ids, written as TryAddGroupList joins them ("7,9").
    /// </summary>
    private static string SerializeValue(object key)
    {
        // Any value other than an int array is converted with Convert.ToString.
        return key is int[] ids ? string.Join(",", ids) : Convert.ToString(key);
    }

    /// <summary>
    /// Nothing is stopped here, and the returned task is already complete.
    /// </summary>
    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.FromResult(true);
    }
}
