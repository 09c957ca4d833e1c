/*
 * Creates timelines and records changes on a transaction the caller supplies. Transactions come
 * from the document database. CreateTimelineAsync stores the timeline document, then a change log
 * document that uses the key as its name, then has the timeline database provider create that
 * log's tables. AddChangeAsync inserts one row into the log's changes table and reads the new row
 * id back as the change's local sequence. Nothing here commits, so the caller must call
 * CommitAsync for any of it to persist.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Databases.Sql.Timelines.Dto;
using Shared.Storage.DocumentDb;
using Shared.Storage.Timelines.ChangeLogs;

namespace Shared.Storage.Timelines
{
    public class TimelineService : ITimelineService
    {
        private readonly SqlDocumentDatabase documentDatabase;
        private readonly ISqlTimelineDatabaseProvider timelineDatabaseProvider;

        public TimelineService(SqlDocumentDatabase documentDatabase, ISqlTimelineDatabaseProvider timelineDatabaseProvider)
        {
            this.documentDatabase = documentDatabase;
            this.timelineDatabaseProvider = timelineDatabaseProvider;
        }

        public Task<IDatabaseTransaction> BeginTransactionAsync(CancellationToken cancellationToken)
        {
            // The SQL in the other methods runs on the transaction passed in, so callers get it
            // here.
            return documentDatabase.BeginTransactionAsync(cancellationToken);
        }

        public async Task<Timeline> CreateTimelineAsync<TDocument>(IDatabaseTransaction transaction, string key, string schemaName, TDocument timelineDocument, CancellationToken cancellationToken)
        {
            // What the document database returns for the timeline document is discarded; only the
            // stored change log goes into the result.
            await documentDatabase.CreateAsync(transaction, timelineDocument, cancellationToken).ConfigureAwait(false);
            // Name is set to the key, so a new change log's name and key are always equal.
            var changeLog = await documentDatabase.CreateAsync(transaction, new ChangeLogDto { Key = key, Name = key, SchemaName = schemaName }, cancellationToken)
                .ConfigureAwait(false);
            await timelineDatabaseProvider.CreateTablesAsync(transaction, key, cancellationToken).ConfigureAwait(false);
            return new Timeline(key, schemaName, changeLog);
        }

        public async Task<int> AddChangeAsync(IDatabaseTransaction transaction, string changeLogKey, Change change, CancellationToken cancellationToken)
        {
            // Only these four columns are written; Id and EntityValues are not stored. A null
            // EntityRevision reaches SqliteDatabaseTransaction as null, which sends it as SQL
            // NULL.
            await transaction.UpdateScalarAsync(
                    "insert into " + timelineDatabaseProvider.GetChangesTable(changeLogKey) + " (EntityName, EntityId, EntityRevision, InternalVersion) values (@entityName, @entityId, @entityRevision, @internalVersion)",
                    new[]
                    {
                        DbQueryParameter.Create("entityName", change.EntityName),
                        DbQueryParameter.Create("entityId", change.EntityId),
                        DbQueryParameter.Create("entityRevision", change.EntityRevision),
                        DbQueryParameter.Create("internalVersion", change.InternalVersion)
                    },
                    cancellationToken)
                .ConfigureAwait(false);
            // last_insert_rowid reports the latest insert on the connection, so it must follow the
            // insert directly. Any insert in between would change the answer. After rows 1 to 4,
            // for example, the new change usually gets 5.
            var rows = await transaction.QueryAsync("select last_insert_rowid()", new DbQueryParameter[0], cancellationToken).ConfigureAwait(false);
            // SQLite returns the row id as Int64, hence the conversion.
            var sequence = Convert.ToInt32(rows[0][0]);
            // The caller's Change object is updated as well as the value returned.
            change.Id = sequence;
            return sequence;
        }
    }
}
