/*
 * Wraps a DocumentDatabase that stores tag source instance documents. The constructor registers
 * how TagSourceInstanceDocument maps to storage, so that setup happens before any save, and
 * SaveAsync then creates each document through the shared database.
 */
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class TagSourceInstanceDatabase
    {
        private readonly DocumentDatabase _documentDatabase;

        public TagSourceInstanceDatabase(DocumentDatabase documentDatabase)
        {
            _documentDatabase = documentDatabase;

            // The id is stored as the integer's text and read back with int.Parse. Timestamp and
            // UpdatedUtcTime act as concurrency tokens. Because these and the id are read-only,
            // the metadata callback rebuilds the document through its full constructor to fill
            // them from storage.
            documentDatabase.Configure<TagSourceInstanceDocument>(it => it
                .HasKey(x => x.TagSourceInstanceId)
                .IdProvider(x => x.TagSourceInstanceId.ToString(), documentId => documentId)
                .ConcurrencyToken(x => x.Timestamp)
                .ConcurrencyToken(x => x.UpdatedUtcTime)
                .ConfigureMetadata((document, metadata) => new TagSourceInstanceDocument(
                    tagSourceInstanceId: int.Parse(metadata.Id),
                    serviceProviderId: document.ServiceProviderId,
                    name: document.Name,
                    startingTags: document.StartingTags,
                    isApprovedTagSource: document.IsApprovedTagSource,
                    settings: document.Settings, 
                    updatedUtcTime: metadata.UpdatedUtcTime,
                    timestamp: metadata.Timestamp)));
        }
        
        public async Task<TagSourceInstanceDocument> SaveAsync(
            TagSourceInstanceDocument tagSourceInstance, 
            CancellationToken cancellationToken)
        {
            return await _documentDatabase.CreateAsync(tagSourceInstance, cancellationToken).ConfigureAwait(false);
        }
    }
}
