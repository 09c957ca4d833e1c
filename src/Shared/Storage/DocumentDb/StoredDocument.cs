using System;

namespace Shared.Storage.DocumentDb
{
    /// <summary>
    /// One row of the Documents table.
    /// </summary>
    public class StoredDocument
    {
        public string Collection { get; set; }

        public string Id { get; set; }

        /// <summary>
        /// The indexed value queries filter on.
        /// </summary>
        public string Key { get; set; }

        public string Json { get; set; }

        public string Timestamp { get; set; }

        public DateTime UpdatedUtcTime { get; set; }
    }
}
