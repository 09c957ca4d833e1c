using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// A period as an external source stores it: its start and end, the date it is indexed under
    /// with that date's offset, and its caption.
    /// </summary>
    public class IntDateTime
    {
        public IntDateTime(int indexDateOffset, DateTime startTime, int endTimeIndex, DateTime endTime, string caption)
        {
            IndexDateOffset = indexDateOffset;
            StartTime = startTime;
            EndTimeIndex = endTimeIndex;
            EndTime = endTime;
            Caption = caption;
        }

        public int IndexDateOffset { get; }
        public DateTime StartTime { get; }
        public int EndTimeIndex { get; }
        public DateTime EndTime { get; }
        public string Caption { get; }
    }
}
