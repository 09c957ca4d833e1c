/*
 * Holds one activity read from a source database in two independent shapes: immutable fields set
 * by the constructors, and plain settable properties filled by other readers through the
 * parameterless constructor. The two shapes share no storage, so an object built one way returns
 * defaults for the other shape's members.
 */
using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public class SourceActivity
    {
        private readonly int _activityId;
        private readonly string _displayName;
        private readonly int? _groupId;
        private readonly int? _groupListId;
        private readonly DateTimeOffset _startTime;
        private readonly DateTimeOffset _endTime;
        private readonly string _textData;

        public int ActivityId
        {
            get { return _activityId; }
        }

        public string DisplayName
        {
            get { return _displayName; }
        }

        public int? GroupId
        {
            get { return _groupId; }
        }

        public int? GroupListId
        {
            get { return _groupListId; }
        }

        public DateTimeOffset StartTime
        {
            get { return _startTime; }
        }

        public DateTimeOffset EndTime
        {
            get { return _endTime; }
        }

        public string TextData
        {
            get { return _textData; }
        }

        public SourceActivity(int activityId, string displayName, int? groupId, int? groupListId, DateTimeOffset startTime, DateTimeOffset endTime, string textData)
        {
            _activityId = activityId;
            _displayName = displayName;
            _groupId = groupId;
            _groupListId = groupListId;
            _startTime = startTime;
            _endTime = endTime;
            _textData = textData;
        }

        /// <summary>
        /// Takes the name from period.Caption, stores details as TextData and leaves both group ids
        /// null. Offsets are minutes added to UTC, and null counts as zero: 120 gives +02:00 and
        /// null gives +00:00. DateTimeOffset throws when an offset lies beyond 840 minutes either
        /// way.
        /// </summary>
        public SourceActivity(int activityId, string details, int? startTimeOffset, int? endTimeOffset, IntDateTime period)
            : this(activityId, period.Caption, null, null,
                new DateTimeOffset(period.StartTime, TimeSpan.FromMinutes(startTimeOffset ?? 0)),
                new DateTimeOffset(period.EndTime, TimeSpan.FromMinutes(endTimeOffset ?? 0)),
                details)
        {
        }

        #region Values other readers fill

        /// <summary>
        /// Leaves every readonly field at its default, so ActivityId is 0, DisplayName and TextData
        /// are null, and StartTime and EndTime hold default values.
        /// </summary>
        public SourceActivity()
        {
        }

        public int ID { get; set; }
        public int TimelineID { get; set; }
        public DateTime StartTimeUtc { get; set; }
        public double StartTimeZoneOffset { get; set; }
        public DateTime EndTimeUtc { get; set; }
        public double EndTimeZoneOffset { get; set; }
        public int FolderID { get; set; }
        public int? GroupID { get; set; }
        public string Comment { get; set; }

        #endregion
    }
}
