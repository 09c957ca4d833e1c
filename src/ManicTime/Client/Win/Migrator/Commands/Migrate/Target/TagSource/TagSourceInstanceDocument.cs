using System;
using System.Dynamic;

// ReSharper disable InconsistentNaming

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class TagSourceInstanceDocument
    {
        /// <summary>
        /// The id, update time and timestamp have no setters, so only the full constructor can
        /// assign them, and the storage layer uses it to fill them from metadata.
        /// </summary>
        private readonly int _tagSourceInstanceId;
        private DateTime _updatedUtcTime;
        private string _timestamp;

        public int TagSourceInstanceId => _tagSourceInstanceId;
        public string ServiceProviderId { get; set; }
        public string Name { get; set; }
        public string[] StartingTags { get; set; }
        public bool IsApprovedTagSource { get; set; }
        /// <summary>
        /// Held as an ExpandoObject, so its members are whatever the stored settings carry rather
        /// than a fixed type.
        /// </summary>
        public ExpandoObject Settings { get; set; }
        public DateTime UpdatedUtcTime => _updatedUtcTime;
        public string Timestamp => _timestamp;

        /// <summary>
        /// Leaves the id at 0, the update time at DateTime's default and the timestamp null until
        /// storage supplies them.
        /// </summary>
        public TagSourceInstanceDocument()
        {
        }

        public TagSourceInstanceDocument(
            int tagSourceInstanceId,
            string serviceProviderId, 
            string name, 
            string[] startingTags, 
            bool isApprovedTagSource, 
            ExpandoObject settings,
            DateTime updatedUtcTime,
            string timestamp)
        {
            _tagSourceInstanceId = tagSourceInstanceId;
            
            ServiceProviderId = serviceProviderId;
            Name = name;
            StartingTags = startingTags;
            IsApprovedTagSource = isApprovedTagSource;
            Settings = settings;
            _updatedUtcTime = updatedUtcTime;
            _timestamp = timestamp;
        }
    }
}
