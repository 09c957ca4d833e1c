using System;

namespace Shared.Storage.DocumentDb
{
    /// <summary>
    /// What the store sets on a document when it writes it.
    /// </summary>
    public class DocumentMetadata
    {
        public DocumentMetadata(string id, string timestamp, DateTime updatedUtcTime)
        {
            Id = id;
            Timestamp = timestamp;
            UpdatedUtcTime = updatedUtcTime;
        }

        public string Id { get; }

        public string Timestamp { get; }

        public DateTime UpdatedUtcTime { get; }
    }
}
