using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;
using Shared.Storage.Timelines.ChangeLogs;

namespace Shared.Storage.Timelines
{
    public interface ITimelineService
    {
        Task<IDatabaseTransaction> BeginTransactionAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Stores the timeline document and a new change log with the timeline's key, and creates the
        /// change log's tables.
        /// </summary>
        Task<Timeline> CreateTimelineAsync<TDocument>(IDatabaseTransaction transaction, string key, string schemaName, TDocument timelineDocument, CancellationToken cancellationToken);

        /// <summary>
        /// Stores the change without content and returns its local sequence.
        /// </summary>
        Task<int> AddChangeAsync(IDatabaseTransaction transaction, string changeLogKey, Change change, CancellationToken cancellationToken);
    }
}
