/*
 * Holds one statistics group as an immutable value: its name, type, display order, optional chart
 * type and grouping, and the statistics in it, plus the store-managed id, timestamp and update
 * time. Every change builds a new instance. Update replaces the content and keeps the stored
 * metadata, while SetMetadata keeps the content and replaces the metadata. Because each keeps the
 * other's fields, the two can be applied in either order without losing data.
 */
using System;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    public class StatisticsGroupDto
    {
        private readonly int statisticsGroupId;
        private readonly string name;
        private readonly int displayOrder;
        private readonly int statisticsGroupType;
        private readonly int? chartType;
        private readonly int? groupBy;
        private readonly string timestamp;
        private readonly DateTime updatedUtcTime;
        private readonly IReadOnlyList<StatisticsDto> statistics;

        public int StatisticsGroupId => this.statisticsGroupId;

        public string Name => this.name;

        public int DisplayOrder => this.displayOrder;

        public int StatisticsGroupType => this.statisticsGroupType;

        public int? ChartType => this.chartType;

        public int? GroupBy => this.groupBy;

        public string Timestamp => this.timestamp;

        public DateTime UpdatedUtcTime => this.updatedUtcTime;

        public IReadOnlyList<StatisticsDto> Statistics => this.statistics;

        /// <summary>
        /// Used when reading a stored document, and by Update and SetMetadata to copy every field
        /// into a new instance.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public StatisticsGroupDto(int statisticsGroupId, string name, int statisticsGroupType, int displayOrder, int? chartType, int? groupBy, string timestamp, DateTime updatedUtcTime, IReadOnlyList<StatisticsDto> statistics)
        {
            this.statisticsGroupId = statisticsGroupId;
            this.name = name;
            this.displayOrder = displayOrder;
            this.statisticsGroupType = statisticsGroupType;
            this.chartType = chartType;
            this.groupBy = groupBy;
            this.timestamp = timestamp;
            this.updatedUtcTime = updatedUtcTime;
            this.statistics = statistics;
        }

        /// <summary>
        /// Builds a group that has not yet been stored. The id stays 0, which sends it down the
        /// create path in SaveAsync. The timestamp stays null, and the update time stays at
        /// default(DateTime).
        /// </summary>
        public StatisticsGroupDto(string name, int statisticsGroupType, int displayOrder, int? chartType, int? groupBy, IReadOnlyList<StatisticsDto> statistics)
        {
            this.name = name;
            this.statisticsGroupType = statisticsGroupType;
            this.displayOrder = displayOrder;
            this.chartType = chartType;
            this.groupBy = groupBy;
            this.statistics = statistics;
        }

        public StatisticsGroupDto Update(string name, int statisticsGroupType, int displayOrder, int? chartType, int? groupBy, IReadOnlyList<StatisticsDto> statistics)
        {
            return new StatisticsGroupDto(this.StatisticsGroupId, name, statisticsGroupType, displayOrder, chartType, groupBy, this.Timestamp, this.UpdatedUtcTime, statistics);
        }

        public StatisticsGroupDto SetMetadata(int statisticsGroupId, string timestamp, DateTime updatedUtcTime)
        {
            return new StatisticsGroupDto(statisticsGroupId, this.Name, this.StatisticsGroupType, this.DisplayOrder, this.ChartType, this.GroupBy, timestamp, updatedUtcTime, this.Statistics);
        }
    }
}
