/*
 * Turns entity key items into EntityKeys rows, inserted on the caller's transaction. Each row
 * holds the change log key, entity name, key, revision and entity id, in that column order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;

namespace Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey
{
    /// <summary>
    /// Writes entity keys to the EntityKeys table.
    /// </summary>
    public class ChangeLogEntityKeyIndexDatabase : IChangeLogEntityKeyIndexDatabase
    {
        public Task AddAsync(IDatabaseTransaction transaction, string changeLogKey, IEnumerable<EntityKeyItem> items, CancellationToken cancellationToken)
        {
            // ToArray reads the items once. Empty input gives an empty array, which inserts
            // nothing.
            var rows = items
                .Select(item => new DbRow(changeLogKey, item.EntityName, item.Key, item.Revision, item.EntityId))
                .ToArray();
            return transaction.InsertAsync("EntityKeys", rows, cancellationToken);
        }
    }
}
