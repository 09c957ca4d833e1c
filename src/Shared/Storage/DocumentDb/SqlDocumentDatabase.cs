/*
 * Turns objects into rows of the Documents table and back, through a transaction the caller
 * supplies. Each call looks up the type's DocumentConfiguration for the collection, id, key and
 * tokens. It serializes the object with Newtonsoft.Json and passes a StoredDocument to
 * SqliteDocumentDatabaseProvider. Every write stamps a new timestamp and UTC update time, and each
 * result passes through the configuration's metadata step so callers see the stored id, timestamp
 * and time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.Storage.Databases;
using Shared.Storage.Sqlite.DocumentDb;
using Shared.Storage.Sqlite.Sequences;

namespace Shared.Storage.DocumentDb
{
    /// <summary>
    /// Stores objects as JSON documents, one collection per type; a type never configured uses the
    /// default configuration.
    /// </summary>
    public class SqlDocumentDatabase
    {
        /// <summary>
        /// Values are DocumentConfiguration&lt;T&gt; stored as object and cast back in
        /// GetConfiguration. Configuring a type again replaces its earlier entry.
        /// </summary>
        private readonly Dictionary<Type, object> configurations = new Dictionary<Type, object>();
        private readonly SqliteDocumentDatabaseProvider provider;
        private readonly SqliteSequence sequence;

        public SqlDocumentDatabase(SqliteDocumentDatabaseProvider provider, SqliteSequence sequence)
        {
            this.provider = provider;
            this.sequence = sequence;
        }

        public void Configure<T>(DocumentConfiguration<T> configuration)
        {
            configurations[typeof(T)] = configuration;
        }

        public void Configure<T>(Func<DocumentConfiguration<T>, DocumentConfiguration<T>> configure)
        {
            Configure(configure(DocumentConfiguration.Create<T>()));
        }

        public Task<IDatabaseTransaction> BeginTransactionAsync(CancellationToken cancellationToken)
        {
            return provider.BeginTransactionAsync(cancellationToken);
        }

        /// <summary>
        /// Stores a new document; one without an id of its own gets the next value of the
        /// collection's sequence.
        /// </summary>
        public async Task<T> CreateAsync<T>(IDatabaseTransaction transaction, T document, CancellationToken cancellationToken)
        {
            var configuration = GetConfiguration<T>();
            // With IsGenerated the document's own id is ignored. Example: a type Note without an
            // id takes the next value of the sequence "Documents.Note"; if that value is 7, the
            // stored id is "7".
            var id = configuration.IsGenerated ? null : configuration.GetId(document);
            if (id == null)
            {
                var next = await sequence.NextAsync(transaction, "Documents." + configuration.CollectionName, cancellationToken).ConfigureAwait(false);
                id = next.ToString(CultureInfo.InvariantCulture);
                // Writes the id back only under the default configuration with a writable Id
                // property. After Key or IdProvider it does nothing, and the id reaches the caller
                // only through metadata.
                configuration.SetGeneratedId(document, id);
            }

            var stored = ToStoredDocument(configuration, document, id);
            await provider.InsertAsync(transaction, stored, cancellationToken).ConfigureAwait(false);
            return configuration.ApplyMetadata(document, ToMetadata(stored));
        }

        /// <summary>
        /// Replaces a stored document; throws DocumentConcurrencyException when it is missing or its
        /// concurrency tokens differ from the document's.
        /// </summary>
        public async Task<T> UpdateAsync<T>(IDatabaseTransaction transaction, T document, CancellationToken cancellationToken)
        {
            var configuration = GetConfiguration<T>();
            var id = configuration.GetId(document);
            // A null id matches no row, since "Id = null" is never true in SQL, so such a document
            // throws as missing.
            var current = await provider.SelectByIdAsync(transaction, configuration.CollectionName, id, cancellationToken).ConfigureAwait(false);
            if (current == null || !configuration.TokensMatch(document, current))
                throw new DocumentConcurrencyException("The document '" + id + "' of '" + configuration.CollectionName + "' is missing or was changed.");

            var stored = ToStoredDocument(configuration, document, id);
            await provider.UpdateAsync(transaction, stored, cancellationToken).ConfigureAwait(false);
            return configuration.ApplyMetadata(document, ToMetadata(stored));
        }

        public async Task<T[]> GetAsync<T>(IDatabaseTransaction transaction, DocumentQuery query, CancellationToken cancellationToken)
        {
            var configuration = GetConfiguration<T>();
            // Null Keys returns the whole collection. Each JSON is deserialized to T before the
            // stored id, timestamp and time are applied.
            var stored = await provider.SelectAsync(transaction, configuration.CollectionName, query.Keys, cancellationToken).ConfigureAwait(false);
            return stored
                .Select(s => configuration.ApplyMetadata(JsonConvert.DeserializeObject<T>(s.Json), ToMetadata(s)))
                .ToArray();
        }

        private DocumentConfiguration<T> GetConfiguration<T>()
        {
            // An unconfigured type gets a fresh default configuration on each call, built from T's
            // Id and Key properties by reflection.
            return configurations.TryGetValue(typeof(T), out var configuration)
                ? (DocumentConfiguration<T>)configuration
                : DocumentConfiguration.Create<T>();
        }

        private static StoredDocument ToStoredDocument<T>(DocumentConfiguration<T> configuration, T document, string id)
        {
            // A new GUID on every write becomes the timestamp that TokensMatch compares. A copy
            // read before another write therefore no longer matches, and its update throws.
            return new StoredDocument
            {
                Collection = configuration.CollectionName,
                Id = id,
                Key = configuration.GetKey(document),
                Json = JsonConvert.SerializeObject(document),
                Timestamp = Guid.NewGuid().ToString("N"),
                UpdatedUtcTime = DateTime.UtcNow
            };
        }

        private static DocumentMetadata ToMetadata(StoredDocument stored)
        {
            return new DocumentMetadata(stored.Id, stored.Timestamp, stored.UpdatedUtcTime);
        }
    }
}
