/*
 * Copies one timeline's activities from a source database into the target change log inside the
 * caller's transaction. Default keys come first, then activity keys, then activities read in
 * batches. Each step queues its changes on a shared context and passes the last change Id and the
 * highest InternalVersion on to the next step. After each batch a flush task runs on the thread
 * pool, and only one flush is outstanding at a time. After the last flush, TimelineUpdater saves
 * the queued changes, the change log is rebuilt over the first-to-last Id range and stored, and a
 * count update is written if any changes were saved.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.StartupServices;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using Shared.Storage.Databases;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;

internal partial class MigrationStartupService : IStartupService
{
    /// <summary>
    /// Returns null when sourceCount is 0. Otherwise it returns the change log store as last read
    /// or updated, plus the non-null entity keys collected on the context.
    /// </summary>
    public async Task<Tuple<ChangeLog, EntityKeyItem[]>> MigrateActivitiesAsync(
        Timeline timeline,
        IDatabaseTransaction transaction,
        SourceTimeline sourceTimeline,
        Dictionary<int, int> idMap,
        int sourceCount,
        int targetCount,
        CancellationToken cancelToken)
    {
        var request = new MigrationRequest
        {
            Timeline = timeline,
            Owner = this,
            Transaction = transaction,
            CancelToken = cancelToken,
        };

        using (ActivityScope.Begin(StringTable.Get(19864), null))
        {
            var context = new ChangeLogMigrationContext();
            context.Context = request;

            MigrationLogWriter.Write(
                StringTable.Get(19843),
                timeline.Key);

            // The scope is already open and the log line is written before this check, but no
            // change log is read. Callers get null here, not an empty tuple.
            if (sourceCount == 0)
            {
                return null;
            }

            // Both products are computed before dividing, with integer division. For example, 100
            // * 3 / 4 gives 75. targetCount must be non-zero or the division throws.
            context.ProgressCallback = progressReport.GetReporter(
                sourceCount,
                StateCodeProvider.Get(3) * sourceCount / targetCount);

            var store = await targetCoreDatabase.GetChangeLogAsync(
                transaction,
                timeline.ChangeLog.Key,
                cancelToken)
                .ConfigureAwait(false);

            context.Store = store;

            // These maps are shared by AddDefaultKeys, AddActivityKeys and every AddActivities
            // batch, so ids mapped by one step can be looked up by later ones. They must outlive
            // the batch loop.
            var activityIds = new Dictionary<int, int>();
            var entityIdMap = new Dictionary<int, int>();
            var entityKeyMap = new Dictionary<int, int>();
            var nameById = new Dictionary<int, string>();
            context.Changes = new ConcurrentQueue<Change>();
            var activityIdMap = new Dictionary<string, int>();
            var countMap = new Dictionary<string, int>();
            context.ChangeCount = 0;
            context.BytesWritten = 0;
            context.EntityKeys = new List<EntityKeyItem>();
            Action<Change> changeAction = context.EnqueueChange;

            var defaultKeyChanges = AddDefaultKeys(
                sourceTimeline.Key,
                timeline.Key,
                activityIds,
                entityIdMap,
                nameById,
                activityIdMap,
                cancelToken);

            var firstDefaultKeyChange = defaultKeyChanges.FirstOrDefault();
            // With no default keys, both sequences stay null and batchCount starts at 0.
            var firstSequence = (firstDefaultKeyChange != null) ? firstDefaultKeyChange.Id : null;
            var lastDefaultKeyChange = defaultKeyChanges.LastOrDefault();
            var lastSequence = (lastDefaultKeyChange != null) ? lastDefaultKeyChange.Id : null;
            var batchCount = (defaultKeyChanges.Any())
                ? defaultKeyChanges.Max(c => c.InternalVersion) : 0;

            defaultKeyChanges.Each(changeAction);

            // Passing lastSequence and batchCount lets the activity key changes continue after the
            // default key changes.
            var activityKeyChanges = AddActivityKeys(
                sourceTimeline.Key,
                sourceTimeline.TimelineId,
                activityIds,
                lastSequence,
                batchCount,
                cancelToken);

            // firstSequence keeps the earliest Id seen. Activity keys set it only when no default
            // key change existed, and lastSequence keeps its old value if there are no activity
            // keys.
            firstSequence = firstSequence ?? activityKeyChanges.FirstOrDefault()?.Id;

            var lastActivityKeyChange = activityKeyChanges.LastOrDefault();

            lastSequence = lastActivityKeyChange?.Id ?? lastSequence;
            batchCount = (activityKeyChanges.Any())
                ? activityKeyChanges.Max(c => c.InternalVersion) : batchCount;

            activityKeyChanges.Each(changeAction);

            // This scope covers the time between batches. It is disposed when a batch begins and
            // reopened once that batch's flush has started. The finally block disposes whichever
            // instance is still open, including this first one when there are no batches.
            var changeScope = ActivityScope.Begin(StringTable.Get(19896), null);
            Task pending = null;

            try
            {
                var activityBatches = EnumerableHelper.Batch(
                    sourceDatabaseReader.GetSourceActivities(
                        sourceTimeline.TimelineId,
                        cancelToken),
                    StateCodeProvider.Get(17));

                foreach (var activities in activityBatches)
                {
                    changeScope.Dispose();
                    changeScope = null;

                    using (ActivityScope.Begin(StringTable.Get(19882), null))
                    {
                        var activityChanges = AddActivities(
                            sourceTimeline.Key,
                            timeline.Key,
                            activities,
                            activityIds,
                            entityIdMap,
                            entityKeyMap,
                            nameById,
                            activityIdMap,
                            countMap,
                            idMap,
                            lastSequence,
                            batchCount,
                            cancelToken);

                        // First, Last and Max throw on an empty sequence, so every batch must
                        // produce at least one change.
                        firstSequence = firstSequence ?? activityChanges.First().Id;
                        lastSequence = activityChanges.Last().Id;
                        batchCount = activityChanges.Max(c => c.InternalVersion);

                        activityChanges.Each(changeAction);
                    }

                    // Waiting here keeps at most one flush running. The current batch was built
                    // while the previous flush was still in progress.
                    using (ActivityScope.Begin(StringTable.Get(19804), null))
                    {
                        if (pending != null)
                        {
                            await pending.ConfigureAwait(false);
                        }
                    }

                    // The flush delegate is created once from MigrateChangeLogAsync and reused for
                    // later batches. The token only affects whether Task.Run starts it.
                    pending = Task.Run(
                        context.Flush ?? (context.Flush = context.MigrateChangeLogAsync),
                        cancelToken);

                    changeScope = ActivityScope.Begin(StringTable.Get(19896), null);
                }
            }
            finally
            {
                changeScope?.Dispose();
            }

            // The last batch's flush must finish before TimelineUpdater reads context.Changes.
            using (ActivityScope.Begin(StringTable.Get(19804), null))
            {
                if (pending != null)
                {
                    await pending.ConfigureAwait(false);
                }
            }

            using (ActivityScope.Begin(StringTable.Get(19943), null))
            {
                var savedCounts = await TimelineUpdater.UpdateAsync(
                    this,
                    transaction,
                    context.Changes,
                    context.ChangeCount,
                    context.Store.Id,
                    context.Store.Key,
                    true,
                    cancelToken)
                    .ConfigureAwait(false);

                // ChangeCount is replaced by the saved count, which decides below whether the
                // scalar update runs.
                context.ChangeCount = savedCounts.Item1;
            }

            context.ProgressCallback(sourceCount);

            // A null firstSequence means no step produced a change, so the change log is not
            // rebuilt and Store stays as it was read.
            if (firstSequence != null)
            {
                var changeLog = ChangeLogWriter.Write(
                    ChangeLogBuilder.Build(
                        ChangeLogMerger.Merge(
                            context.Store,
                            firstSequence,
                            lastSequence,
                            null),
                        batchCount),
                    context.Store.Id);

                context.Store = await targetCoreDatabase.UpdateChangeLogAsync(
                    transaction,
                    changeLog,
                    cancelToken)
                    .ConfigureAwait(false);
            }

            if (context.ChangeCount > 0)
            {
                await transaction.UpdateScalarAsync(
                    QueryBuilder.Build(
                        StringTable.Get(19789),
                        context.Store.Key,
                        StringTable.Get(19835)),
                    new[] { DbQueryParameter.Create("count", context.ChangeCount) },
                    cancelToken)
                    .ConfigureAwait(false);
            }

            // Entity key entries may be null and are dropped here.
            return Tuple.Create(
                (ChangeLog)context.Store,
                context.EntityKeys.Where(item => item != null).ToArray());
        }
    }
}
