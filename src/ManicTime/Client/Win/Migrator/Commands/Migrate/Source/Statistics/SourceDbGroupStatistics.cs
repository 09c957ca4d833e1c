/*
 * Holds one group statistics entry. GroupStatisticsId and Operator are settable. The second
 * constructor also fixes Duration and the optional offsets, which have no setters and stay at zero
 * and null when the parameterless constructor is used.
 */
using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    public class SourceDbGroupStatistics
    {
        #region SourceDbGroupStatistics

        private int _groupStatisticsId;
        private string _operator;

        public int GroupStatisticsId
        {
            get => _groupStatisticsId;
            set => _groupStatisticsId = value;
        }

        public string Operator
        {
            get => _operator;
            set => _operator = value;
        }

        #endregion

        #region Values other readers fill

        public SourceDbGroupStatistics()
        {
        }

        /// <summary>
        /// Operator and the settable values stay unset here and can be filled afterwards.
        /// </summary>
        public SourceDbGroupStatistics(int groupStatisticsId, TimeSpan duration, int? startTimeOffset, int? endTimeOffset)
        {
            _groupStatisticsId = groupStatisticsId;
            Duration = duration;
            StartTimeOffset = startTimeOffset;
            EndTimeOffset = endTimeOffset;
        }

        public TimeSpan Duration { get; }
        public int? StartTimeOffset { get; }
        public int? EndTimeOffset { get; }
        public string Name { get; set; }
        public int GroupId { get; set; }
        public long Value { get; set; }
        public bool Denied { get; set; }
        public int T1 { get; set; }
        public string T2 { get; set; }

        #endregion
    }
}
