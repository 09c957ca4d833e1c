namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Immutable snapshot of one timeline row. The constructor does no validation: any string may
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
        /// <summary>
        /// Passed through exactly as read from the source row; this class never parses or checks
        /// it.
        /// </summary>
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
    }
}
