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
        internal bool IsActivityIdValid(SourceActivity activity)
        {
            int? id = ActivityKeyProvider.GetKey(activity);
            return NullableHelper.HasValue(ref id);
        }

        /// <summary>
        /// Returns the unwrapped key, so call this only after IsActivityIdValid has returned true
        /// for the same activity.
        /// </summary>
        internal int GetActivityStatus(SourceActivity activity)
        {
            int? id = ActivityKeyProvider.GetKey(activity);
            return ValueUnwrapper.GetValue(ref id);
        }

        internal IEnumerable<int> GetGroupIds(SourceGroupList groups)
        {
            return IdListBuilder.Build(groups);
        }

        internal bool IsGroupIdValid(SourceGroup group)
        {
            int? id = GroupKeyProvider.GetKey(group);
            return NullableHelper.HasValue(ref id);
        }

        /// <summary>
        /// Call this only after IsGroupIdValid has returned true, because the key is unwrapped
        /// without a check here.
        /// </summary>
        internal int GetGroupStatus(SourceGroup group)
        {
            int? id = GroupKeyProvider.GetKey(group);
            return ValueUnwrapper.GetValue(ref id);
        }

        /// <summary>
        /// A timeline whose type name matches the string table entry gets state code 0; every other
        /// timeline gets state code 4.
        /// </summary>
        internal int GetTimelineStatus(SourceTimeline timeline)
        {
            return TextComparer.AreEqual(TimelineTypeProvider.GetTypeName(timeline), StringTable.Get(20060))
                ? StateCodeProvider.Get(0)
                : StateCodeProvider.Get(4);
        }

        /// <summary>
        /// Only the timeline whose key equals the application change log schema key gets state code
        /// 0; all others get 4.
        /// </summary>
        internal int GetTimelineChangeLogStatus(SourceTimeline timeline)
        {
            return TextComparer.AreEqual(SourceTimelineKeyProvider.GetKey(timeline), ObjectKeyProvider.GetKey(TypeKeyProvider.GetKey(ChangeLogSchemas.Application)))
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

        public MigrationRequest() { }
    }

    internal sealed class ChangeLogMigrationContext
    {
        public ConcurrentQueue<Change> Changes;

        public List<EntityKeyItem> EntityKeys;

        public int ChangeCount;

        public SqlChangeLog Store;

        public int bytesWritten;

        public Action<long> ProgressCallback;

        public MigrationRequest Context;

        public Func<Task> Flush;

        public ChangeLogMigrationContext() { }

        /// <summary>
        /// Context must be set before this is called, since the entity key is resolved from
        /// Context.Timeline.
        /// </summary>
        internal void EnqueueChange(Change change)
        {
            Changes.Enqueue(change);
            // Only activity changes get an entity key entry; every change is still queued for the
            // update.
            if (EntityTypeMatcher.Matches(EntityKeyFactory.GetEntityType(change), EntityTypes.Activity))
                EntityKeys.Add(EntityKeyItemFactory.Create(change, TimelineKeyResolver.Resolve(Context.Timeline)));
        }

        internal async Task MigrateChangeLogAsync()
        {
            using (ActivityScope.Start(StringTable.Get(19943), null))
            {
                Tuple<int, int> result = await TimelineUpdater.UpdateAsync(
                        Context.Owner,
                        Context.Transaction,
                        Changes,
                        ChangeCount,
                        ChangeLogIdProvider.GetId(Store),
                        KeyStringFormatter.Format(ChangeLogKeyProvider.GetKey(Store)),
                        false,
                        Context.CancelToken)
                    .ConfigureAwait(false);
                // The returned tuple replaces ChangeCount and its other value is added to
                // bytesWritten, so the count reflects what the update reports and the byte total
                // keeps growing across calls.
                ChangeCount = TupleConverter.Convert(result);
                bytesWritten += TupleValueReader.Read(result);
                // Progress is reported with the running byte total, not the amount from this call
                // alone.
                ChangeIndexSynchronizer.Synchronize(ProgressCallback, bytesWritten);
            }
        }
    }
}
