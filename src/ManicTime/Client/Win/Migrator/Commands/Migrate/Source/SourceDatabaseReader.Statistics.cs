using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Threading;
using Oblatix.ManicTime.Shared;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets;
using ManicTime.Client.Win.Migrator.Infrastructure;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Reads source database
    /// </summary>
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Gets statistics for all groups
        /// </summary>
        /// <param name="cancellationToken">Token for cancelling task</param>
        /// <returns>Statistics of each group</returns>
        public IEnumerable<SourceDbGroupStatisticsGroup> GetGroupDurationStatistics (CancellationToken cancellationToken)
        {
            // Rows come out largest total Duration first. SessionCount is selected but never read;
            // the mapping uses only columns 0 to 3.
            const string command = @"select t.GroupName, t.GroupID, sum(t.Duration) Duration, sum(t.SensitiveDuration) SensitiveDuration, count(t.Duration) SessionCount from TimeLine t
                                                        group by t.GroupName, t.GroupID
                                                        order by Duration desc";

            // The activity scope covers the entire enumeration, not just the method call, because
            // it is disposed only when the iterator completes or is disposed.
            using (ActivityScope.Start(nameof(GetGroupDurationStatistics), null))
            {
                // Nothing runs until the first MoveNext, so this check and the connection opening
                // happen on first enumeration, not when the method is called.
                cancellationToken.ThrowIfCancellationRequested();
                // The using block disposes the connection when enumeration ends, is abandoned, or
                // throws after cancellation.
                using (var connection = OpenConnection(cancellationToken))
                {
                    foreach (var row in connection.ExecuteQuery(command))
                    {
                        // Cancellation is checked before every row, so a long enumeration stops at
                        // the next row rather than only at the start.
                        cancellationToken.ThrowIfCancellationRequested();
                        // Each row is yielded while the connection is still open, so the
                        // connection stays open until the caller finishes or disposes the
                        // enumeration.
                        yield return new SourceDbGroupStatisticsGroup
                        {
                            GroupId = (int?) row[1],
                            GroupName = (string) row[0],
                            Duration = (long) row[2],
                            SensitiveDuration = (long) row[3]
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Gets overall statistics
        /// </summary>
        /// <param name="cancellationToken">Token for cancelling asynchronous invoking of queries</param>
        public IEnumerable<SourceDbStatistics> GetDatabaseStatistics (CancellationToken cancellationToken)
        {
            // Each table is aggregated on its own, so no row is counted twice; each aggregate has no
            // group by, so the query returns exactly one row, even when the tables are empty.
            const string command = @"select o.MinDate, o.MaxDate, t.TotalDuration, t.TotalSensitiveDuration, t.GroupCount, ts.TimeSheetActivityCount, ts.TimeSheetTagCount
                                                        from (select coalesce(sum(Duration), 0) TotalDuration, coalesce(sum(SensitiveDuration), 0) TotalSensitiveDuration, count(id) GroupCount from TimeLine) t
                                                        cross join (select coalesce(sum(ActivityCount), 0) TimeSheetActivityCount, coalesce(sum(TagCount), 0) TimeSheetTagCount from TimeSheet where Date in (select StartDate from TimeLine)) ts
                                                        cross join (select min(StartDate) MinDate, max(EndDate) MaxDate from TimeRange where Scale = 1 and TypeId = 99) o";
            using (ActivityScope.Start(nameof(GetDatabaseStatistics), null))
            {
                cancellationToken.ThrowIfCancellationRequested();
                using (var connection = OpenConnection(cancellationToken))
                {
                    foreach (var row in connection.ExecuteQuery(command))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        // Sums of no rows come back as 0; min and max of no rows come back as null.
                        yield return new SourceDbStatistics
                        {
                            MinDate = (DateTime?) row[0],
                            MaxDate = (DateTime?) row[1],
                            TotalDuration = (long) row[2],
                            TotalSensitiveDuration = (long) row[3],
                            GroupCount = (int) row[4],
                            TimeSheetActivityCount = (int) row[5],
                            TimeSheetTagCount = (int) row[6]
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Gets statistics for all groups
        /// </summary>
        /// <returns>Statistics of recently used groups</returns>
        /// <param name="cancellationToken">Token for cancelling asynchronous invoking of queries</param>
        public IEnumerable<SourceDbStatisticsGroup> GetRecentGroupStatistics (CancellationToken cancellationToken)
        {
            // Groups are ordered by how often they appear in RecentGroup, highest first.
            // count(DisplayName) skips nulls, so it counts only rows that have a display name.
            const string command = @"select ts.GroupName, ts.GroupId, count(*) RecentCount, sum(ts.SensitiveDuration) SensitiveDuration,
count(ts.DisplayName) as DisplayNameCount, max(case when ts.DisplayName is not null then ts.Date end) as MaxDateWithDisplayName,
sum(ts.FileSize) FileSize from RecentGroup ts
group by ts.GroupName, ts.GroupId order by RecentCount desc";

            using (ActivityScope.Start(nameof(GetRecentGroupStatistics), null))
            {
                cancellationToken.ThrowIfCancellationRequested();
                using (var connection = OpenConnection(cancellationToken))
                {
                    foreach (var row in connection.ExecuteQuery(command))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        // MaxDateWithDisplayName is null for a group with no display names. Sums
                        // over all-null columns are null too, and their casts throw.
                        yield return new SourceDbStatisticsGroup
                        {
                            GroupName = (string) row[0],
                            GroupId = (string) row[1],
                            RecentCount = (int) row[2],
                            SensitiveDuration = (long) row[3],
                            DisplayNameCount = (int) row[4],
                            MaxDateWithDisplayName = (DateTime?) row[5],
                            FileSize = (long) row[6]
                        };
                    }
                }
            }
        }
    }
}
