/*
 * Names and creates the two tables of each change log, Changes and Content, by putting the change
 * log's key inside square brackets in the table name.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Storage.Databases.Sql.Timelines
{
    public class SqlTimelineDatabaseProvider : ISqlTimelineDatabaseProvider
    {
        public string GetChangesTable(string changeLogKey)
        {
            return "[Changes_" + changeLogKey + "]";
        }

        public string GetContentTable(string changeLogKey)
        {
            return "[Content_" + changeLogKey + "]";
        }

        /// <summary>
        /// Plain "create table", without "if not exists", makes a second call for the same key
        /// fail. Both statements run in the caller's transaction.
        /// </summary>
        public async Task CreateTablesAsync(IDatabaseTransaction transaction, string changeLogKey, CancellationToken cancellationToken)
        {
            // AUTOINCREMENT keeps SQLite from reusing a LocalSequence value, even after the rows
            // holding the highest values are deleted.
            await transaction.UpdateScalarAsync(
                    "create table " + GetChangesTable(changeLogKey) + " (LocalSequence INTEGER PRIMARY KEY AUTOINCREMENT, EntityName TEXT, EntityId INTEGER, EntityRevision INTEGER, InternalVersion INTEGER, ContentId INTEGER NULL)",
                    new DbQueryParameter[0],
                    cancellationToken)
                .ConfigureAwait(false);
            await transaction.UpdateScalarAsync(
                    "create table " + GetContentTable(changeLogKey) + " (Id INTEGER PRIMARY KEY, Content BLOB)",
                    new DbQueryParameter[0],
                    cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
