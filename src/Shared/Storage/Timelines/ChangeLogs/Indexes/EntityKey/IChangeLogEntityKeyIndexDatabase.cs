/*
 * Contract for writing entity key index rows of one change log on a caller-supplied transaction.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;

namespace Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey
{
    public interface IChangeLogEntityKeyIndexDatabase
    {
        Task AddAsync(IDatabaseTransaction transaction, string changeLogKey, IEnumerable<EntityKeyItem> items, CancellationToken cancellationToken);
    }
}
