using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Shared.Storage.DocumentDb
{
    /// <summary>
    /// How documents of one type are stored: their collection, id, indexed key, concurrency tokens and
    /// the metadata put back on them. Without any call, the id comes from a public int or string
    /// property "Id" and the key from a public string property "Key".
    /// </summary>
    public class DocumentConfiguration<T>
    {
        private readonly List<Func<T, object>> concurrencyTokens = new List<Func<T, object>>();
        private string name = typeof(T).Name;
        private bool isGenerated;
        private Func<T, string> getId = document => null;
        private Action<T, string> setGeneratedId = (document, id) => { };
        private Func<T, string> getKey = document => null;
        private Func<T, DocumentMetadata, T> applyMetadata = (document, metadata) => document;

        internal DocumentConfiguration()
        {
            var idProperty = typeof(T).GetProperty("Id", BindingFlags.Public | BindingFlags.Instance);
            if (idProperty != null && idProperty.CanRead && (idProperty.PropertyType == typeof(int) || idProperty.PropertyType == typeof(string)))
            {
                if (idProperty.PropertyType == typeof(int))
                    getId = document => ToDocumentId((int)idProperty.GetValue(document));
                else
                    getId = document => ToDocumentId((string)idProperty.GetValue(document));
                if (idProperty.CanWrite)
                    setGeneratedId = (document, id) => idProperty.SetValue(document, Convert.ChangeType(id, idProperty.PropertyType, CultureInfo.InvariantCulture));
            }

            var keyProperty = typeof(T).GetProperty("Key", BindingFlags.Public | BindingFlags.Instance);
            if (keyProperty != null && keyProperty.CanRead && keyProperty.PropertyType == typeof(string))
                getKey = document => (string)keyProperty.GetValue(document);
        }

        internal string CollectionName => name;

        /// <summary>
        /// True when every created document gets a new id, whatever its own id is.
        /// </summary>
        internal bool IsGenerated => isGenerated;

        public DocumentConfiguration<T> Name(string name)
        {
            this.name = name;
            return this;
        }

        /// <summary>
        /// The id is the key's text; a key with its type's default value gets a generated id.
        /// </summary>
        public DocumentConfiguration<T> Key<TKey>(Func<T, TKey> keySelector, bool isGenerated)
        {
            this.isGenerated = isGenerated;
            getId = document => ToDocumentId(keySelector(document));
            setGeneratedId = (document, id) => { };
            return this;
        }

        public DocumentConfiguration<T> HasKey<TKey>(Func<T, TKey> keySelector)
        {
            return Key(keySelector, false);
        }

        /// <summary>
        /// The id is toDocumentId(getId(document)); "0", null or empty gets a generated id.
        /// </summary>
        public DocumentConfiguration<T> IdProvider(Func<T, string> getId, Func<string, string> toDocumentId)
        {
            this.getId = document =>
            {
                var id = toDocumentId(getId(document));
                return id == "0" ? null : ToDocumentId(id);
            };
            setGeneratedId = (document, id) => { };
            return this;
        }

        /// <summary>
        /// Sets the value queries filter on.
        /// </summary>
        public DocumentConfiguration<T> Index(Func<T, string> selector, Func<string, string> normalize)
        {
            getKey = document =>
            {
                var value = selector(document);
                return value == null ? null : normalize(value);
            };
            return this;
        }

        public DocumentConfiguration<T> Timestamp(Func<T, string> selector)
        {
            concurrencyTokens.Add(document => selector(document));
            return this;
        }

        public DocumentConfiguration<T> UpdatedUtcTime(Func<T, DateTime> selector, bool isConcurrencyToken)
        {
            if (isConcurrencyToken)
                concurrencyTokens.Add(document => selector(document));
            return this;
        }

        /// <summary>
        /// A DateTime token is compared with the stored update time, any other with the stored
        /// timestamp.
        /// </summary>
        public DocumentConfiguration<T> ConcurrencyToken<TValue>(Func<T, TValue> selector)
        {
            concurrencyTokens.Add(document => selector(document));
            return this;
        }

        public DocumentConfiguration<T> Metadata(Func<T, DocumentMetadata, T> apply)
        {
            applyMetadata = apply;
            return this;
        }

        public DocumentConfiguration<T> ConfigureMetadata(Func<T, DocumentMetadata, T> apply)
        {
            return Metadata(apply);
        }

        /// <summary>
        /// Returns null when the document has no id of its own yet.
        /// </summary>
        internal string GetId(T document)
        {
            return getId(document);
        }

        internal void SetGeneratedId(T document, string id)
        {
            setGeneratedId(document, id);
        }

        internal string GetKey(T document)
        {
            return getKey(document);
        }

        internal bool TokensMatch(T document, StoredDocument stored)
        {
            foreach (var token in concurrencyTokens)
            {
                var value = token(document);
                if (value is DateTime updatedUtcTime)
                {
                    if (updatedUtcTime != default(DateTime) && updatedUtcTime != stored.UpdatedUtcTime)
                        return false;
                }
                else if (value != null && Convert.ToString(value, CultureInfo.InvariantCulture) != stored.Timestamp)
                {
                    return false;
                }
            }

            return true;
        }

        internal T ApplyMetadata(T document, DocumentMetadata metadata)
        {
            return applyMetadata(document, metadata);
        }

        /// <summary>
        /// Returns null for the type's default value and for an empty string.
        /// </summary>
        private static string ToDocumentId<TValue>(TValue value)
        {
            if (EqualityComparer<TValue>.Default.Equals(value, default(TValue)))
                return null;

            var id = Convert.ToString(value, CultureInfo.InvariantCulture);
            return id == "" ? null : id;
        }
    }
}
