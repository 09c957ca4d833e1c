/*
 * Helpers of MigrationStartupService. The three Add methods pass their maps straight on to reading
 * and building methods of the class. Before they do, the source timeline key is turned into a
 * change-log schema through ChangeLogSchemas.Get, and the optional last sequence is turned into a
 * RandomSequence. The nested static classes cut items into batches, write queued changes through
 * the owning service, and set fields on a change log before handing the same instance back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Infrastructure;
using Oblatix.ManicTime.Shared.Helpers;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timelines.ChangeLogs.Schema;

/// <summary>
/// The batch path of MigrateActivitiesAsync and its context: the steps they call, each doing its
/// work through the same methods the timeline migration uses.
/// </summary>
internal partial class MigrationStartupService
{
    private Change[] AddDefaultKeys(string sourceTimelineKey, string timelineKey, Dictionary<int, int> activityIds, Dictionary<int, int> entityIdMap, Dictionary<int, string> nameById, Dictionary<string, int> activityIdMap, CancellationToken cancellationToken)
    {
        return ReadChangeLogs(timelineKey, ChangeLogSchemas.Get(sourceTimelineKey), entityIdMap, activityIds, nameById, activityIdMap, cancellationToken);
    }

    /// <summary>
    /// A null lastSequence reaches ReadFolderChanges as a null sequence, not as a sequence built
    /// from zero.
    /// </summary>
    private Change[] AddActivityKeys(string sourceTimelineKey, int sourceTimelineId, Dictionary<int, int> activityIds, int? lastSequence, int batchCount, CancellationToken cancellationToken)
    {
        return ReadFolderChanges(sourceTimelineKey, sourceTimelineId, activityIds, ToRandomSequence(lastSequence), batchCount, cancellationToken);
    }

    private Change[] AddActivities(string sourceTimelineKey, string timelineKey, SourceActivity[] activities, Dictionary<int, int> activityIds, Dictionary<int, int> entityIdMap, Dictionary<int, int> entityKeyMap, Dictionary<int, string> nameById, Dictionary<string, int> activityIdMap, Dictionary<string, int> countMap, Dictionary<int, int> idMap, int? lastSequence, int batchCount, CancellationToken cancellationToken)
    {
        return BuildChanges(timelineKey, ChangeLogSchemas.Get(sourceTimelineKey), activities, entityIdMap, entityKeyMap, idMap, nameById, activityIdMap, countMap, activityIds, ToRandomSequence(lastSequence), batchCount, cancellationToken);
    }

    /// <summary>
    /// A value of 5 gives new RandomSequence(5), and null stays null, so the callee can tell that
    /// no sequence was given.
    /// </summary>
    private static RandomSequence ToRandomSequence(int? value) => value.HasValue ? new RandomSequence(value.Value) : null;

    private static class EnumerableHelper
    {
        /// <summary>
        /// Batches are built lazily as the caller enumerates. For example, five items with size 2
        /// give [a,b], [c,d], [e], and an empty input gives no batch. With size 0 the count never
        /// equals the size after an add, so all items come out in the single final batch.
        /// </summary>
        public static IEnumerable<T[]> Batch<T>(IEnumerable<T> items, int size)
        {
            var batch = new List<T>(size);
            foreach (var item in items)
            {
                batch.Add(item);
                if (batch.Count == size)
                {
                    // ToArray copies the batch before Clear, so reusing the list for the next
                    // batch leaves the array the caller holds unchanged.
                    yield return batch.ToArray();
                    batch.Clear();
                }
            }

            // This yields the remainder that did not fill a whole batch.
            if (batch.Count > 0)
                yield return batch.ToArray();
        }
    }

    private static class TimelineUpdater
    {
        /// <summary>
        /// Writes the queued changes; returns the number of changes written so far and the bytes
        /// of content this call wrote.
        /// </summary>
        public static async Task<Tuple<int, int>> UpdateAsync(MigrationStartupService owner, IDatabaseTransaction transaction, ConcurrentQueue<Change> changes, int changeCount, int changeLogId, string changeLogKey, bool isLast, CancellationToken cancellationToken)
        {
            var bytesWritten = 0;
            // The queue's Count is read once and the taken changes are copied to an array, so the
            // number written is fixed before the first await.
            foreach (var change in changes.DequeueRange(changes.Count).ToArray())
            {
                // changeCount continues from the caller's total. For example, 10 passed in with 3
                // changes queued returns 13, together with the sum of the bytes each write
                // reports.
                bytesWritten += await owner.WriteChangeAsync(transaction, changeLogKey, change, cancellationToken).ConfigureAwait(false);
                changeCount++;
            }

            return Tuple.Create(changeCount, bytesWritten);
        }
    }

    private static class ChangeLogMerger
    {
        /// <summary>
        /// The log covers the new range; a null schema name keeps the log's own.
        /// </summary>
        public static ChangeLog Merge(ChangeLog changeLog, int? firstSequence, int? lastSequence, string schemaName)
        {
            // The first sequence is set only while it is still null, so the earliest start is
            // kept, but the last sequence is always overwritten, even with null. For example, a
            // log covering 1 to 4 merged with 5 and 9 ends up covering 1 to 9.
            changeLog.FirstSequence = changeLog.FirstSequence ?? firstSequence;
            changeLog.LastSequence = lastSequence;
            changeLog.SchemaName = schemaName ?? changeLog.SchemaName;
            return changeLog;
        }
    }

    private static class ChangeLogBuilder
    {
        public static ChangeLog Build(ChangeLog changeLog, int version)
        {
            // The version is set on the passed instance, and that same object is returned.
            changeLog.Version = version;
            return changeLog;
        }
    }

    private static class ChangeLogWriter
    {
        public static SqlChangeLog Write(ChangeLog changeLog, int changeLogId)
        {
            // This cast throws InvalidCastException unless the log is a SqlChangeLog. The Id is
            // set on that same object.
            var sqlChangeLog = (SqlChangeLog)changeLog;
            sqlChangeLog.Id = changeLogId;
            return sqlChangeLog;
        }
    }
}
