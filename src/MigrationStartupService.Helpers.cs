using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;
using ManicTime.Client.Win.Migrator.Infrastructure;
using Oblatix.ManicTime.Shared.Helpers;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timelines.ChangeLogs.Schema;

/// <summary>
/// The batch path of MigrateActivitiesAsync and its context: the helpers they call under their
/// several names, each doing its step through the same methods the timeline migration uses.
/// </summary>
internal partial class MigrationStartupService
{
    private Change[] AddDefaultKeys(string sourceTimelineKey, string timelineKey, Dictionary<int, int> activityIds, Dictionary<int, int> entityIdMap, Dictionary<int, string> nameById, Dictionary<string, int> activityIdMap, CancellationToken cancellationToken)
    {
        return ReadChangeLogs(timelineKey, ChangeLogSchemas.Get(sourceTimelineKey), entityIdMap, activityIds, nameById, activityIdMap, cancellationToken);
    }

    private Change[] AddActivityKeys(string sourceTimelineKey, int sourceTimelineId, Dictionary<int, int> activityIds, int? lastSequence, int batchCount, CancellationToken cancellationToken)
    {
        return ReadFolderChanges(sourceTimelineKey, sourceTimelineId, activityIds, ToRandomSequence(lastSequence), batchCount, cancellationToken);
    }

    private Change[] AddActivities(string sourceTimelineKey, string timelineKey, SourceActivity[] activities, Dictionary<int, int> activityIds, Dictionary<int, int> entityIdMap, Dictionary<int, int> entityKeyMap, Dictionary<int, string> nameById, Dictionary<string, int> activityIdMap, Dictionary<string, int> countMap, Dictionary<int, int> idMap, int? lastSequence, int batchCount, CancellationToken cancellationToken)
    {
        return BuildChanges(timelineKey, ChangeLogSchemas.Get(sourceTimelineKey), activities, entityIdMap, entityKeyMap, idMap, nameById, activityIdMap, countMap, activityIds, ToRandomSequence(lastSequence), batchCount, cancellationToken);
    }

    private static RandomSequence ToRandomSequence(int? value) => value.HasValue ? new RandomSequence(value.Value) : null;

    private static class ActivityKeyProvider
    {
        public static int? GetKey(SourceActivity activity) => activity.GroupId;
    }

    private static class GroupKeyProvider
    {
        public static int? GetKey(SourceGroup group) => group.FolderId;
    }

    private static class NullableHelper
    {
        public static bool HasValue(ref int? value) => value.HasValue;
    }

    private static class ValueUnwrapper
    {
        public static int GetValue(ref int? value) => value.Value;
    }

    private static class IdListBuilder
    {
        public static IEnumerable<int> Build(SourceGroupList groupList) => groupList.GroupIds;
    }

    private static class TextComparer
    {
        public static bool AreEqual(string first, string second) => string.Equals(first, second, StringComparison.Ordinal);
    }

    private static class TimelineTypeProvider
    {
        public static string GetTypeName(SourceTimeline timeline) => timeline.TypeName;
    }

    private static class SourceTimelineKeyProvider
    {
        public static string GetKey(SourceTimeline timeline) => timeline.Key;
    }

    private static class SourceTimelineIdProvider
    {
        public static int GetId(SourceTimeline timeline) => timeline.TimelineId;
    }

    private static class TimelineKeyResolver
    {
        public static string GetKey(Timeline timeline) => timeline.Key;

        public static ChangeLogSchema Resolve(Timeline timeline) => ChangeLogSchemas.Get(timeline.SchemaName);
    }

    private static class TimelineKeyMapper
    {
        public static string GetKey(Timeline timeline) => timeline.ChangeLog.Key;
    }

    private static class TypeKeyProvider
    {
        public static string GetValue(string key) => key;

        public static TimelineType GetKey(ChangeLogSchema schema) => schema.TimelineType;
    }

    private static class ObjectKeyProvider
    {
        public static string GetValue(string value) => value;

        public static string GetKey(TimelineType timelineType) => timelineType.Key;
    }

    private static class EntityKeyFactory
    {
        public static string GetEntityType(Change change) => change.EntityName;
    }

    private static class EntityTypeMatcher
    {
        public static bool Matches(string entityType, string expected) => entityType == expected;
    }

    private static class EntityKeyItemFactory
    {
        public static EntityKeyItem Create(Change change, ChangeLogSchema schema) => CreateEntityKey(change, schema);
    }

    private static class EntityKeyItemsFactory
    {
        /// <summary>
        /// Changes without a key give no entry.
        /// </summary>
        public static EntityKeyItem[] ToArray(List<EntityKeyItem> items) => items.Where(item => item != null).ToArray();
    }

    private static class EntityIndexFactory
    {
        public static ConcurrentQueue<Change> Create() => new ConcurrentQueue<Change>();
    }

    private static class NameIndexFactory
    {
        public static Dictionary<string, int> Create() => new Dictionary<string, int>();
    }

    private static class NameIndexWrapper
    {
        public static Dictionary<string, int> Create(Dictionary<string, int> index) => index;
    }

    private static class EnumerableHelper
    {
        public static void Each<T>(IEnumerable<T> items, Action<T> action) => items.Each(action);

        public static IEnumerable<T[]> Batch<T>(IEnumerable<T> items, int size)
        {
            var batch = new List<T>(size);
            foreach (var item in items)
            {
                batch.Add(item);
                if (batch.Count == size)
                {
                    yield return batch.ToArray();
                    batch.Clear();
                }
            }

            if (batch.Count > 0)
                yield return batch.ToArray();
        }
    }

    private static class ActivityBatchSource
    {
        public static IEnumerable<SourceActivity> Read(SourceDatabaseReader reader, int timelineId, CancellationToken cancellationToken) => reader.GetSourceActivities(timelineId, cancellationToken);
    }

    private static class SequenceBatcher
    {
        public static Action<long> Create(ProgressReport progressReport, int total, int share) => progressReport.GetReporter(total, share);
    }

    private static class ChangeIndexSynchronizer
    {
        public static void Synchronize(Action<long> progress, long value) => progress(value);

        public static void Complete(Action<long> progress, long total) => progress(total);
    }

    private static class ChangeTaskRunner
    {
        public static Task Run(Func<Task> work, CancellationToken cancellationToken) => Task.Run(work, cancellationToken);
    }

    private static class ChangeLogIdProvider
    {
        public static int GetId(SqlChangeLog changeLog) => changeLog.Id;
    }

    private static class ChangeLogKeyProvider
    {
        public static string GetKey(SqlChangeLog changeLog) => changeLog.Key;

        public static ChangeLog GetChangeLog(SqlChangeLog changeLog) => changeLog;
    }

    private static class KeyStringFormatter
    {
        public static string Format(string changeLogKey) => changeLogKey;

        public static string Format(ChangeLog changeLog) => changeLog.Key;
    }

    private static class TupleConverter
    {
        public static int Convert(Tuple<int, int> counts) => counts.Item1;

        public static int GetValue(Tuple<int, int> counts) => counts.Item1;
    }

    private static class TupleValueReader
    {
        public static int Read(Tuple<int, int> counts) => counts.Item2;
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
            foreach (var change in changes.DequeueRange(changes.Count).ToArray())
            {
                bytesWritten += await owner.WriteChangeAsync(transaction, changeLogKey, change, cancellationToken).ConfigureAwait(false);
                changeCount++;
            }

            return Tuple.Create(changeCount, bytesWritten);
        }

        public static Task<Tuple<int, int>> SaveChangesAsync(MigrationStartupService owner, IDatabaseTransaction transaction, ConcurrentQueue<Change> changes, int changeCount, int changeLogId, string changeLogKey, bool isLast, CancellationToken cancellationToken) =>
            UpdateAsync(owner, transaction, changes, changeCount, changeLogId, changeLogKey, isLast, cancellationToken);
    }

    private static class ChangeLogMerger
    {
        /// <summary>
        /// The log covers the new range; a null schema name keeps the log's own.
        /// </summary>
        public static ChangeLog Merge(ChangeLog changeLog, int? firstSequence, int? lastSequence, string schemaName)
        {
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
            changeLog.Version = version;
            return changeLog;
        }
    }

    private static class ChangeLogWriter
    {
        public static SqlChangeLog Write(ChangeLog changeLog, int changeLogId)
        {
            var sqlChangeLog = (SqlChangeLog)changeLog;
            sqlChangeLog.Id = changeLogId;
            return sqlChangeLog;
        }
    }

    private static class ChangeLogDeleter
    {
        public static Task<SqlChangeLog> SaveAsync(TargetCoreDatabase database, IDatabaseTransaction transaction, SqlChangeLog changeLog, CancellationToken cancellationToken) =>
            database.UpdateChangeLogAsync(transaction, changeLog, cancellationToken);
    }

    private static class ChangeLogReaderFactory
    {
        public static Task ExecuteAsync(TargetCoreDatabase database, IDatabaseTransaction transaction, string sql, int changeCount, CancellationToken cancellationToken) =>
            transaction.UpdateScalarAsync(sql, new[] { DbQueryParameter.Create("count", changeCount) }, cancellationToken);
    }
}
