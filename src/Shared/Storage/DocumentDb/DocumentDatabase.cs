/*
 * Wraps SqlDocumentDatabase so a caller can create or update one document without handling a
 * transaction. Each call begins a transaction, does the single write, and commits before returning
 * the result with its metadata. Configuration calls pass straight through to SqlDocumentDatabase
 * and hold for every later write of that type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Storage.DocumentDb
{
    /// <summary>
    /// The document database with each write in a transaction of its own.
    /// </summary>
    public class DocumentDatabase
    {
        private readonly SqlDocumentDatabase sqlDocumentDatabase;

        public DocumentDatabase(SqlDocumentDatabase sqlDocumentDatabase)
        {
            this.sqlDocumentDatabase = sqlDocumentDatabase;
        }

        public void Configure<T>(DocumentConfiguration<T> configuration)
        {
            sqlDocumentDatabase.Configure(configuration);
        }

        public void Configure<T>(Func<DocumentConfiguration<T>, DocumentConfiguration<T>> configure)
        {
            sqlDocumentDatabase.Configure(configure);
        }

        public async Task<T> CreateAsync<T>(T document, CancellationToken cancellationToken)
        {
            using (var transaction = await sqlDocumentDatabase.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
            {
                var created = await sqlDocumentDatabase.CreateAsync(transaction, document, cancellationToken).ConfigureAwait(false);
                // When CreateAsync throws, CommitAsync is skipped, and disposing the transaction
                // rolls back everything done in it, so no partial write remains.
                await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
                return created;
            }
        }

        public async Task<T> UpdateAsync<T>(T document, CancellationToken cancellationToken)
        {
            using (var transaction = await sqlDocumentDatabase.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
            {
                // A DocumentConcurrencyException from the update leaves nothing written.
                var updated = await sqlDocumentDatabase.UpdateAsync(transaction, document, cancellationToken).ConfigureAwait(false);
                await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
                return updated;
            }
        }
    }
}
