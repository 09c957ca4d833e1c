using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// A period as an external source stores it: its start and end, the date it is indexed under
    /// with that date's offset, and its caption.
    /// </summary>
    public class IntDateTime
    {
        public IntDateTime(int indexDateOffset, DateTime startTime, DateTime endTime, DateTime indexDate, string caption)
        {
            IndexDateOffset = indexDateOffset;
            StartTime = startTime;
            EndTime = endTime;
            IndexDate = indexDate;
            Caption = caption;
        }

        public int IndexDateOffset { get; }
        public DateTime StartTime { get; }
        public DateTime EndTime { get; }
        public DateTime IndexDate { get; }
        public string Caption { get; }
    }
}
