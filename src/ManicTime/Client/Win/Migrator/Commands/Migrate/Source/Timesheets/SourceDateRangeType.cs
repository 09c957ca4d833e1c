/*
 * Declares one fifteen-member enum whose implicit values follow declaration order, starting at
 * zero for Today.
 */
using Autofac;
using Shared.Storage;
using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public enum SourceDateRangeType
    {
        Today,
        Week,
        Month,
        Year,
        WeekToDate,
        MonthToDate,
        YearToDate,
        PreviousWeek,
        PreviousMonth,
        PreviousYear,
        Last7Days,
        Last30Days,
        LastYear,
        Custom,
        /// <summary>
        /// Last member, so its value is fourteen; inserting members before it raises that number.
        /// </summary>
        MaxRange
    }
}
