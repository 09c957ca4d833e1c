/*
 * Holds one timeline. The nine-argument constructor stores the values GetSourceTimelines reads,
 * and the settable properties, Key among them, are filled afterwards. Type maps the generic type
 * name to SourceTimelineType and sends any unknown or null name to Other.
 */
using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Snapshot of one timeline row; other readers fill its settable values. The constructor does no validation: any string may
    /// be null and the integers may hold any value.
    /// </summary>
    public class SourceTimeline
    {
        #region SourceTimeline

        private readonly int _timelineId;
        private readonly string _typeName;
        private readonly string _displayName;
        private readonly int _displayOrder;
        private readonly string _genericTypeName;
        private readonly string _sourceTypeName;
        private readonly string _sourceAddress;
        private readonly int _updateInterval;
        private readonly string _textData;

        public int TimelineId => _timelineId;
        public string TypeName => _typeName;
        public string DisplayName => _displayName;
        public int DisplayOrder => _displayOrder;
        public string GenericTypeName => _genericTypeName;
        public string SourceTypeName => _sourceTypeName;
        public string SourceAddress => _sourceAddress;
        public int UpdateInterval => _updateInterval;
        public string TextData => _textData;

        public SourceTimeline(int timelineId, string typeName, string displayName, int displayOrder, string genericTypeName, string sourceTypeName, string sourceAddress, int updateInterval, string textData)
        {
            _timelineId = timelineId;
            _typeName = typeName;
            _displayName = displayName;
            _displayOrder = displayOrder;
            _genericTypeName = genericTypeName;
            _sourceTypeName = sourceTypeName;
            _sourceAddress = sourceAddress;
            _updateInterval = updateInterval;
            _textData = textData;
        }

        #endregion

        #region Values other readers fill

        /// <summary>
        /// Leaves every constructor-backed value at its default, so the generic type name is null
        /// and Type returns Other.
        /// </summary>
        public SourceTimeline()
        {
        }

        public int ID { get; set; }
        public string Key { get; set; }
        public string Guid { get; set; }
        public string Name { get; set; }
        public long? Created { get; set; }
        public long? Modified { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string CreationDate { get; set; }
        public string HistoryOffset { get; set; }
        public int? ParentId { get; set; }

        /// <summary>
        /// The kind of timeline, read from its generic type name; timelines migrate in this order.
        /// </summary>
        public SourceTimelineType Type
        {
            get
            {
                // Matching is exact and case-sensitive. "Applications" gives Applications, while
                // "applications" or null gives Other.
                switch (_genericTypeName)
                {
                    case "ComputerUsage":
                        return SourceTimelineType.ComputerUsage;
                    case "Applications":
                        return SourceTimelineType.Applications;
                    case "Documents":
                        return SourceTimelineType.Documents;
                    default:
                        return SourceTimelineType.Other;
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Applications come before documents, whose activities can refer to application activities.
    /// </summary>
    public enum SourceTimelineType
    {
        /// <summary>
        /// ComputerUsage is the first member, value 0, so it is also the value of a
        /// SourceTimelineType field left unset.
        /// </summary>
        ComputerUsage,
        Applications,
        Documents,
        Other
    }
}
