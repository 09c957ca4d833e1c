/*
 * Three statistics readers for the partial SourceDatabaseReader, each running one aggregate query
 * over the Timeline table and lazily yielding one object per result row. Because every method is
 * an iterator, nothing runs until the caller starts enumerating. The activity scope and a
 * connection of its own are then held until enumeration ends or the enumerator is disposed.
 * Cancellation is checked once before the connection is opened and again before each row is
 * yielded.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ManicTime.Client.Win.Migrator.Infrastructure;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Aggregates the whole Timeline table with no GROUP BY, so the loop yields a single row.
        /// MIN and MAX of Time become FirstDate and LastDate through Convert.ToInt32, and the third
        /// column passes through NullableValueConverter with null.
        /// </summary>
        public IEnumerable<SourceDbTopStatistics> GetDatabaseStatisticsTop(CancellationToken cancellationToken)
        {
            using (ActivityScope.Start(StringTable.Get(24133), null))
            {
                // Runs on the first MoveNext rather than at the call, so an already cancelled
                // token stops enumeration before any connection is opened.
                cancellationToken.ThrowIfCancellationRequested();
                using (var connection = OpenConnection(cancellationToken))
                {
                    var query = @"
SELECT
    CAST(MIN(tlA.Time) as bigint) AS FirstDate,
    CAST(MAX(tlA.Time) as bigint) AS LastDate,
    CAST(MAX(tlA.ChangeId) as bigint) AS LastChangeId,
    CAST(COUNT(tlA.Time) as bigint) AS Rows,
    CAST(COUNT(DISTINCT(tlA.Time)) as bigint) AS Days
FROM Timeline tlA
";
                    using (var rows = connection.ExecuteQuery(query).GetEnumerator())
                    {
                        while (rows.MoveNext())
                        {
                            var row = rows.Current;
                            // Checked after the row is fetched but before it is handed out, so a
                            // cancel between rows ends the enumeration with an exception instead
                            // of yielding more objects.
                            cancellationToken.ThrowIfCancellationRequested();
                            yield return new SourceDbTopStatistics
                            {
                                FirstDate = Convert.ToInt32(row[0]),
                                LastDate = Convert.ToInt32(row[1]),
                                LastChangeId = NullableValueConverter.Convert(row[2], null),
                                Rows = DbValueReader.Read(row[3])
                            };
                        }
                    }
                }
            }
        }

        public IEnumerable<SourceDbGroupStatistics> GetTimelineGroupStatistics(CancellationToken cancellationToken)
        {
            using (ActivityScope.Start(StringTable.Get(24133), null))
            {
                cancellationToken.ThrowIfCancellationRequested();
                using (var connection = OpenConnection(cancellationToken))
                {
                    // Time holds seconds after 1970-01-01, and DATEADD turns it into a date whose
                    // day and month are extracted. For example, 86400 becomes 1970-01-02, giving
                    // T1 = 2 and T2 = 1. The year is not grouped, so the same calendar day from
                    // different years lands in one group. Rows are ordered by day, then month.
                    var query = @"
SELECT
    DAY(DATEADD(S, tlA.Time, '1970-01-01')) AS T1,
    Month(DATEADD(S, tlA.Time, '1970-01-01')) AS T2,
    COUNT(*) AS TimelineAssemblyRecords
FROM Timeline tlA
GROUP BY DAY(DATEADD(S, tlA.Time, '1970-01-01')), MONTH(DATEADD(S, tlA.Time, '1970-01-01'))
ORDER BY T1, T2, TimelineAssemblyRecords DESC";

                    using (var rows = connection.ExecuteQuery(query).GetEnumerator())
                    {
                        while (rows.MoveNext())
                        {
                            var row = rows.Current;
                            cancellationToken.ThrowIfCancellationRequested();
                            yield return new SourceDbGroupStatistics
                            {
                                T1 = Convert.ToInt32(row[0]),
                                T2 = NullableValueConverter.Convert(row[1], null)
                            };
                        }
                    }
                }
            }
        }

        public IEnumerable<SourceDbGroupStatisticsGroup> GetTimelineRecordsCountByArchives(CancellationToken cancellationToken)
        {
            using (ActivityScope.Start(StringTable.Get(23940), null))
            {
                cancellationToken.ThrowIfCancellationRequested();
                using (var connection = OpenConnection(cancellationToken))
                {
                    // Groups by the same day and month keys as GetTimelineGroupStatistics, so each
                    // yielded object covers one calendar day across all years.
                    var query = $@"
---------------------------------------- timeline
SELECT
    DAY(DATEADD(S, tlA.Time, '1970-01-01'))  AS T1,
    MONTH(DATEADD(S, tlA.Time, '1970-01-01')) AS T2,
    COUNT(*) AS Rows,
    COUNT(*) AS Days
FROM Timeline tlA
GROUP BY DAY(DATEADD(S, tlA.Time, '1970-01-01')), MONTH(DATEADD(S, tlA.Time, '1970-01-01'))
-- no union
ORDER BY T1, T2";

                    using (var rows = connection.ExecuteQuery(query).GetEnumerator())
                    {
                        while (rows.MoveNext())
                        {
                            var row = rows.Current;
                            cancellationToken.ThrowIfCancellationRequested();
                            yield return new SourceDbGroupStatisticsGroup
                            {
                                T1 = Convert.ToInt32(row[0]),
                                T2 = Convert.ToInt32(row[1]),
                                Rows = DbValueReader.Read(row[2]),
                                Days = DbValueReader.Read(row[3])
                            };
                        }
                    }
                }
            }
        }
    }
}
