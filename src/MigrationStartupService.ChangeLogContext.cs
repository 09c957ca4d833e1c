/*
 * Helpers used while migrating source data into timelines. ChangeSelectors reads nullable group
 * and folder ids from source activities and groups, and maps timelines to one of two state codes.
 * MigrationRequest bundles the target timeline, the owning service, the transaction and the
 * cancellation token. ChangeLogMigrationContext queues changes and keys activity changes, then
 * passes the queue to TimelineUpdater.UpdateAsync and reports the running byte total through a
 * callback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timelines.ChangeLogs.Schema;

internal partial class MigrationStartupService : IStartupService
{
    internal sealed partial class ChangeSelectors
    {
        /// <summary>
        /// Pair this with GetActivityStatus, which reads GroupId.Value unchecked and throws
        /// InvalidOperationException when the id is null.
        /// </summary>
        internal bool IsActivityIdValid(SourceActivity activity)
        {
            return activity.GroupId.HasValue;
        }

        internal int GetActivityStatus(SourceActivity activity)
        {
            return activity.GroupId.Value;
        }

        internal IEnumerable<int> GetGroupIds(SourceGroupList groups)
        {
            return groups.GroupIds;
        }

        /// <summary>
        /// Same pairing for groups: check FolderId here before GetGroupStatus reads its value.
        /// </summary>
        internal bool IsGroupIdValid(SourceGroup group)
        {
            return group.FolderId.HasValue;
        }

        internal int GetGroupStatus(SourceGroup group)
        {
            return group.FolderId.Value;
        }

        /// <summary>
        /// Picks one of two state codes by an ordinal, case-sensitive match of the type name
        /// against a string-table entry.
        /// </summary>
        internal int GetTimelineStatus(SourceTimeline timeline)
        {
            return string.Equals(timeline.TypeName, StringTable.Get(20060))
                ? StateCodeProvider.Get(0)
                : StateCodeProvider.Get(4);
        }

        /// <summary>
        /// Same two codes, chosen by matching the timeline key to the application change-log
        /// timeline type key.
        /// </summary>
        internal int GetTimelineChangeLogStatus(SourceTimeline timeline)
        {
            return string.Equals(timeline.Key, ChangeLogSchemas.Application.TimelineType.Key)
                ? StateCodeProvider.Get(0)
                : StateCodeProvider.Get(4);
        }
    }

    internal sealed class MigrationRequest
    {
        public Timeline Timeline;

        public MigrationStartupService Owner;

        public IDatabaseTransaction Transaction;

        public CancellationToken CancelToken;
    }

    /// <summary>
    /// All fields must be set before use: EnqueueChange needs Changes, EntityKeys and Context, and
    /// MigrateChangeLogAsync also needs Store and ProgressCallback.
    /// </summary>
    internal sealed class ChangeLogMigrationContext
    {
        public ConcurrentQueue<Change> Changes;

        public List<EntityKeyItem> EntityKeys;

        public int ChangeCount;

        public SqlChangeLog Store;

        public int BytesWritten;

        public Action<long> ProgressCallback;

        public MigrationRequest Context;

        public Func<Task> Flush;

        internal void EnqueueChange(Change change)
        {
            Changes.Enqueue(change);
            // Only activity changes get an entity key, built with the schema found by the
            // timeline's schema name.
            if (change.EntityName == EntityTypes.Activity)
                EntityKeys.Add(CreateEntityKey(change, ChangeLogSchemas.Get(Context.Timeline.SchemaName)));
        }

        internal async Task MigrateChangeLogAsync()
        {
            // The scope is disposed after the update and callback, even when either throws.
            using (ActivityScope.Start(StringTable.Get(19943), null))
            {
                Tuple<int, int> result = await TimelineUpdater.UpdateAsync(
                        Context.Owner,
                        Context.Transaction,
                        Changes,
                        ChangeCount,
                        Store.Id,
                        Store.Key,
                        false,
                        Context.CancelToken)
                    .ConfigureAwait(false);
                // The returned tuple replaces ChangeCount and its other value is added to
                // BytesWritten, so the count reflects what the update reports and the byte total
                // keeps growing across calls.
                ChangeCount = result.Item1;
                BytesWritten += result.Item2;
                // The callback gets the running total, e.g. 100 after one call, then 250 if the
                // next adds 150.
                ProgressCallback(BytesWritten);
            }
        }
    }
}
