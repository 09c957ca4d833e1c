/*
 * Writes migrated data into the target store. Change logs, the environment marker and view
 * timelines go through the document database. Content rows, change rows and sequence counters are
 * written with SQL against tables named per change log key. Every method runs inside the
 * transaction the caller passes in and never commits it, so the caller decides when all these
 * writes take effect together. Each call is wrapped in a Logger.Measure scope that names the
 * operation.
 */
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Databases.Sql.Timelines.Dto;
using Shared.Storage.DocumentDb;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using Oblatix.ManicTime.Client.Win.Logging;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    public class TargetCoreDatabase
    {
        private readonly SqlDocumentDatabase sqlDocumentDatabase;
        /// <summary>
        /// Gives the content and changes table names for a change log key; those names are put
        /// straight into the SQL text below.
        /// </summary>
        private readonly ISqlTimelineDatabaseProvider sqlTimelineDatabaseProvider;

        public TargetCoreDatabase(SqlDocumentDatabase sqlDocumentDatabase, ISqlTimelineDatabaseProvider sqlTimelineDatabaseProvider)
        {
            this.sqlDocumentDatabase = sqlDocumentDatabase;
            this.sqlTimelineDatabaseProvider = sqlTimelineDatabaseProvider;
        }

        /// <summary>
        /// Looks up change log documents stored under the key. SingleOrDefault returns null when
        /// there is none and throws when more than one matches.
        /// </summary>
        public async Task<SqlChangeLog> GetChangeLogAsync(
            IDatabaseTransaction transaction,
            string changeLogKey,
            CancellationToken cancellationToken)
        {
            using (Logger.Measure($"TargetCoreDatabase.GetChangeLogAsync({changeLogKey})- sqlDocumentDatabase.ExecuteInTransactionAsync"))
            {
                return (await sqlDocumentDatabase.GetAsync<ChangeLogDto>(transaction
                    , DocumentQuery.All.WithKeys(changeLogKey)
                    , cancellationToken)
                    .ConfigureAwait(false))
                    .SingleOrDefault();
            }
        }

        /// <summary>
        /// Passes the change log to the document database inside the same transaction and returns
        /// the object that UpdateAsync gives back.
        /// </summary>
        public async Task<SqlChangeLog> UpdateChangeLogAsync(
            IDatabaseTransaction transaction,
            SqlChangeLog changeLog,
            CancellationToken cancellationToken)
        {
            using (Logger.Measure($"TargetCoreDatabase.UpdateChangeLogAsync({changeLog.Name}) - sqlDocumentDatabase.UpdateAsync"))
            {
                return await sqlDocumentDatabase.UpdateAsync<ChangeLogDto>(transaction, changeLog, cancellationToken)
                    .ConfigureAwait(false);
            }
        }

        public Task CreateEnvironmentDocumentAsync(
            IDatabaseTransaction transaction,
            string environmentId,
            CancellationToken cancellationToken)
        {
            using (Logger.Measure($"TargetCoreDatabase.CreateEnvironmentDocumentAsync({environmentId}) - sqlDocumentDatabase.CreateAsync"))
            {
                // The environment document is a TextPair whose PrimaryText is the environment id; no
                // other field is set.
                return sqlDocumentDatabase.CreateAsync(transaction, new TextPair { PrimaryText = environmentId }, cancellationToken);
            }
        }

        /// <summary>
        /// Returns a finished task holding null, and writes nothing, when the start date, end date
        /// or name is missing. Callers must therefore handle a null timeline.
        /// </summary>
        public Task<ViewTimeline> CreateViewTimelineAsync(
            IDatabaseTransaction transaction,
            SourceTimeline sourceTimeline,
            string timelineKey,
            MigrationInfo migrationInfo,
            CancellationToken cancellationToken)
        {
            if (sourceTimeline.StartDate == null || sourceTimeline.EndDate == null || sourceTimeline.Name == null)
            {
                return Task.FromResult<ViewTimeline>(null);
            }

            using (Logger.Measure($"TargetCoreDatabase.CreateViewTimelineAsync({sourceTimeline.TimelineId}) - sqlDocumentDatabase.CreateAsync"))
            {
                // The DateTime casts depend on the null check above. CreationTime is null when the
                // source string is missing or does not parse. HistoryOffset goes through
                // TimeSpan.Parse, which throws on a null or badly formed value; for example,
                // "01:30:00" becomes 5400 seconds.
                var data = new ViewTimeline
                {
                    DisplayName = sourceTimeline.TimelineId.ToString(),
                    Description = $"Migrated from '{migrationInfo.SourcePath}' '{migrationInfo.SourceDatabaseFileName}'",
                    TimelineKey = timelineKey,
                    StartTime = (DateTime)sourceTimeline.StartDate,
                    EndTime = (DateTime)sourceTimeline.EndDate,
                    CreationTime = sourceTimeline.CreationDate == null || !DateTime.TryParse(sourceTimeline.CreationDate, out var creationTime) ? (DateTime?)null : creationTime,
                    HistoryOffsetSeconds = TimeSpan.Parse(sourceTimeline.HistoryOffset).TotalSeconds,
                    TargetFileName = migrationInfo.TargetDatabaseFileName,
                    TargetFolderName = migrationInfo.TargetPath,
                    ParentId = sourceTimeline.ParentId,
                };
                // The task gives back the view timeline that CreateAsync stored.
                return sqlDocumentDatabase.CreateAsync(transaction, data, cancellationToken);
            }
        }

        public Task CreateContentRowAsync(
            IDatabaseTransaction transaction,
            string changeLogKey,
            int contentId,
            byte[] content,
            CancellationToken cancellationToken)
        {
            using (Logger.Measure($"TargetCoreDatabase.CreateContentRowAsync({changeLogKey}, {contentId}:{content.Length}) - CreateRowAsync"))
            {
                // Inserts a single row of (contentId, content) into this change log's content
                // table. A null content already throws in the log message above, before the
                // insert.
                return transaction.InsertAsync(sqlTimelineDatabaseProvider.GetContentTable(changeLogKey), new[] { new DbRow(contentId, content) }, cancellationToken);
            }
        }
        
        public Task CreateChangeRowAsync(
            IDatabaseTransaction transaction,
            string changeLogKey,
            int lastSequence,
            int contentId,
            CancellationToken cancellationToken)
        {
            using (Logger.Measure($"TargetCoreDatabase.CreateChangeRowAsync({lastSequence}, {contentId}) - CreateRowAsync"))
            {
                // The table name is placed into the SQL text, while the values are passed as
                // parameters. This links the change row whose LocalSequence equals lastSequence to
                // the content row. When no row matches, nothing changes, and the affected-row
                // count is not checked.
                return transaction.UpdateScalarAsync($"update {sqlTimelineDatabaseProvider.GetChangesTable(changeLogKey)} set ContentId = @contentId where LocalSequence = @sequence"
                    , new[]
                    {
                        DbQueryParameter.Create("sequence", lastSequence),
                        DbQueryParameter.Create("contentId", contentId)
                    }
                    , cancellationToken);
            }
        }

        public async Task SetSequenceAsync(
            IDatabaseTransaction transaction,
            string name,
            int value,
            CancellationToken cancellationToken)
        {
            // An existing sequence row is set to the value; the update changes no row when the
            // name is missing.
            var existResult = await transaction.UpdateScalarAsync("update TimelineDbSequence set Value = @value where Id = @name"
                , new[]
                {
                    DbQueryParameter.Create("name", name),
                    DbQueryParameter.Create("value", value)
                }
                , cancellationToken)
                .ConfigureAwait(false);
            // An insert follows only when the update touched no row, so the pair acts as an
            // upsert. For example, with name absent, the update returns 0 and the row (name,
            // value) is inserted; with name present, its Value is replaced and no insert runs.
            // Both statements share the transaction, so both commit or neither does.
            if (existResult == 0)
            {
                await transaction.UpdateScalarAsync("insert into TimelineDbSequence (Id, Value) values (@name, @value)"
                    , new[]
                    {
                        DbQueryParameter.Create("name", name),
                        DbQueryParameter.Create("value", value)
                    }
                    , cancellationToken)
                    .ConfigureAwait(false);
            }
        }
    }
}
