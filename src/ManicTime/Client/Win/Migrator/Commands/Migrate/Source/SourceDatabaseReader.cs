/*
 * Reads a SQL Server Compact source database through raw SQL and turns its rows and stored JSON
 * values into Source* objects for the migrate command. Each public method gets its own connection
 * from CreateConnection, checks the cancellation token, runs one query and maps the result columns
 * by position or by name. The only state the methods share is the connection string built in the
 * constructor. Methods returning IEnumerable are lazy iterators: nothing runs until enumeration
 * starts, and their connection lives until enumeration ends or the enumerator is disposed. The
 * single-value methods run immediately, read one JSON string from CoreSettings or ExtraData, and
 * return null when the query yields null.
 */
using ManicTime.Client.Win.Migrator.Infrastructure;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.PinnedTags;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using Oblatix.ManicTime.Shared.Database;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Threading;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Set once in the constructor and never changed afterwards, so one reader instance always
        /// targets the same database file and password.
        /// </summary>
        private readonly string connectionString;

        /// <summary>
        /// The password is optional; a null, empty or whitespace password leaves the Password part
        /// out of the connection string entirely.
        /// </summary>
        public SourceDatabaseReader(string databasePath, string databasePassword)
        {
            // Example: path "a.sdf" with no password gives "Data Source=a.sdf;Persist Security
            // Info=False"; with a password, ";Password=" plus the escaped value is appended.
            connectionString = $"Data Source={databasePath};Persist Security Info=False" +
                               (string.IsNullOrWhiteSpace(databasePassword) ? string.Empty : $";Password={StringEx.EscapeAttributeValue(databasePassword)}");
        }

        public SourceDatabaseSettings GetDatabaseSettings(CancellationToken cancellationToken)
        {
            // The logged operation and the connection are both disposed when the method returns,
            // so the logged scope covers both the query and the deserialization.
            using (var operation = MainLogger.StartOperation("Getting database settings"))
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = "SELECT Value FROM CoreSettings WHERE [Key] = 'DatabaseSettings'";
                var json = connection.ExecuteScalar<string>(sql);

                // A null scalar returns null settings instead of throwing; any other string must
                // deserialize as SourceDatabaseSettings with the shared JSON settings.
                return json == null
                    ? null
                    : JsonConvert.DeserializeObject<SourceDatabaseSettings>(json, JsonSettingsFactory.Create());
            }
        }

        /// <summary>
        /// This is an iterator, so the connection is created only when enumeration begins and is
        /// held open while the caller consumes rows.
        /// </summary>
        public IEnumerable<SourceTimeline> GetTimelines(CancellationToken cancellationToken)
        {
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // ORDER BY ID gives callers timelines in ascending ID order; the row[0]/row[1]
                // casts depend on this select list order.
                var sql = "SELECT ID, Key FROM Timeline ORDER BY ID";

                foreach (var row in connection.ExecuteReader(sql))
                {
                    yield return new SourceTimeline
                    {
                        ID = (int) row[0],
                        Key = (string) row[1]
                    };
                }
            }
        }

        /// <summary>
        /// Returns every folder of one timeline; the integer id is formatted straight into the SQL
        /// text, and no ordering is requested.
        /// </summary>
        public IEnumerable<SourceFolder> GetFolders(int timelineId, CancellationToken cancellationToken)
        {
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Column positions 0 to 3 must stay in step with the SourceFolder mapping below.
                var sql = $@"
                    SELECT f.ID, f.TimelineID, f.Name, f.Key
                    FROM Folder f
                    WHERE f.TimelineID = {timelineId}
                ";

                foreach (var row in connection.ExecuteReader(sql))
                {
                    yield return new SourceFolder
                    {
                        ID = (int) row[0],
                        TimelineID = (int) row[1],
                        Name = (string) row[2],
                        Key = (string) row[3]
                    };
                }
            }
        }

        /// <summary>
        /// Because this is an iterator, the ArgumentNullException is raised on the first MoveNext,
        /// not at the call itself.
        /// </summary>
        public IEnumerable<SourceFolder> GetFolders(string[] folderKeys, CancellationToken cancellationToken)
        {
            if (folderKeys == null)
            {
                throw new ArgumentNullException(nameof(folderKeys));
            }

            // The connection is created before the empty check, so even an empty key array goes
            // through CreateConnection before yielding nothing.
            using (var connection = CreateConnection(cancellationToken))
            {
                if (folderKeys.Length == 0)
                {
                    yield break;
                }

                cancellationToken.ThrowIfCancellationRequested();

                // Single quotes inside each key are doubled for the SQL literal, and a null key
                // becomes an empty literal through string.Join. Example: keys ["a", "b'c"] give IN
                // ('a', 'b''c').
                var sql = $@"
                    SELECT f.ID, f.TimelineID, f.Name, f.Key
                    FROM Folder f
                    WHERE f.Key IN ('{string.Join("', '", folderKeys.Select(k => k?.Replace("'", "''")))}')
                ";

                foreach (var row in connection.ExecuteReader(sql))
                {
                    yield return new SourceFolder
                    {
                        ID = (int) row[0],
                        TimelineID = (int) row[1],
                        Name = (string) row[2],
                        Key = (string) row[3]
                    };
                }
            }
        }

        /// <summary>
        /// Same lookup as the key overload, but matches on integer IDs, so no quoting or escaping
        /// is needed.
        /// </summary>
        public IEnumerable<SourceFolder> GetFolders(int[] folderIds, CancellationToken cancellationToken)
        {
            if (folderIds == null)
            {
                throw new ArgumentNullException(nameof(folderIds));
            }

            using (var connection = CreateConnection(cancellationToken))
            {
                if (folderIds.Length == 0)
                {
                    yield break;
                }

                cancellationToken.ThrowIfCancellationRequested();

                // Example: ids [3, 7] give IN (3, 7); the empty array case never reaches here,
                // since it would produce the invalid "IN ()".
                var sql = $@"
                    SELECT f.ID, f.TimelineID, f.Name, f.Key
                    FROM Folder f
                    WHERE f.ID IN ({string.Join(", ", folderIds)})
                ";

                foreach (var row in connection.ExecuteReader(sql))
                {
                    yield return new SourceFolder
                    {
                        ID = (int) row[0],
                        TimelineID = (int) row[1],
                        Name = (string) row[2],
                        Key = (string) row[3]
                    };
                }
            }
        }

        /// <summary>
        /// Looks up groups by key, with the same deferred null check, empty-array early exit and
        /// quote doubling as the folder key overload.
        /// </summary>
        public IEnumerable<SourceGroup> GetGroups(string[] groupKeys, CancellationToken cancellationToken)
        {
            if (groupKeys == null)
            {
                throw new ArgumentNullException(nameof(groupKeys));
            }

            using (var connection = CreateConnection(cancellationToken))
            {
                if (groupKeys.Length == 0)
                {
                    yield break;
                }

                cancellationToken.ThrowIfCancellationRequested();

                // Group is bracketed because GROUP is a reserved SQL word.
                var sql = $@"
                    SELECT g.ID, g.Name, g.Key
                    FROM [Group] g
                    WHERE g.Key IN ('{string.Join("', '", groupKeys.Select(k => k?.Replace("'", "''")))}')
                ";

                foreach (var row in connection.ExecuteReader(sql))
                {
                    yield return new SourceGroup
                    {
                        ID = (int) row[0],
                        Name = (string) row[1],
                        Key = (string) row[2]
                    };
                }
            }
        }

        /// <summary>
        /// Integer ID variant of the group lookup; as elsewhere, the empty array exits before
        /// building an IN list.
        /// </summary>
        public IEnumerable<SourceGroup> GetGroups(int[] groupIds, CancellationToken cancellationToken)
        {
            if (groupIds == null)
            {
                throw new ArgumentNullException(nameof(groupIds));
            }

            using (var connection = CreateConnection(cancellationToken))
            {
                if (groupIds.Length == 0)
                {
                    yield break;
                }

                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"
                    SELECT g.ID, g.Name, g.Key
                    FROM [Group] g
                    WHERE g.ID IN ({string.Join(", ", groupIds)})
                ";

                foreach (var row in connection.ExecuteReader(sql))
                {
                    yield return new SourceGroup
                    {
                        ID = (int) row[0],
                        Name = (string) row[1],
                        Key = (string) row[2]
                    };
                }
            }
        }

        /// <summary>
        /// Collapses joined rows into one SourceGroupList per FilterGroup ID, relying on the
        /// query's ORDER BY f.ID so all rows of one list are adjacent.
        /// </summary>
        public IEnumerable<SourceGroupList> GetGroupLists(int[] groupListIds, CancellationToken cancellationToken)
        {
            if (groupListIds == null)
            {
                throw new ArgumentNullException(nameof(groupListIds));
            }

            using (var connection = CreateConnection(cancellationToken))
            {
                if (groupListIds.Length == 0)
                {
                    yield break;
                }

                cancellationToken.ThrowIfCancellationRequested();

                // The LEFT JOIN can return several rows per filter group (one per
                // GroupFilterParameter) or one row with no parameter value; ORDER BY f.ID is
                // required by the grouping loop below.
                var sql = $@"
                    SELECT f.ID, f.Name, f.IsDefault, f.Categories, f.Key, p.Value
                    FROM FilterGroup f
                    LEFT JOIN GroupFilterParameter p ON f.ID = p.GroupID
                    WHERE f.ID IN ({string.Join(", ", groupListIds)})
                    ORDER BY f.ID
                ";

                using (var reader = connection.ExecuteReader(sql))
                {
                    // Holds the list currently being filled; it is yielded only once a row with a
                    // higher ID appears, or after the last row.
                    SourceGroupList groupList = null;
                    foreach (var row in reader)
                    {
                        var groupListId = (int) row["ID"];

                        // The first row seeds the current list.
                        if (groupList == null)
                        {
                            groupList = new SourceGroupList
                            {
                                ID = groupListId,
                                Name = (string) row["Name"],
                                IsDefault = (bool) row["IsDefault"],
                                Categories = (string) row["Categories"],
                                Key = (string) row["Key"]
                            };
                        }

                        // Runs at most once per row: after a new list is built from the current
                        // row, its ID equals groupListId and the loop stops. Trace: rows (1,"a"),
                        // (1,"b"), (2,null) yield list 1 with DefaultGroupKey "b", then list 2 at
                        // the end.
                        while (groupList.ID < groupListId)
                        {
                            yield return groupList;

                            groupList = new SourceGroupList
                            {
                                ID = (int) row["ID"],
                                Name = (string) row["Name"],
                                IsDefault = (bool) row["IsDefault"],
                                Categories = (string) row["Categories"],
                                Key = (string) row["Key"]
                            };
                        }

                        // Blank or missing parameter values are skipped, so when a list has
                        // several non-blank values, the last row read for that list wins as
                        // DefaultGroupKey.
                        if (!string.IsNullOrWhiteSpace((string) row["Value"]))
                        {
                            groupList.DefaultGroupKey = (string) row["Value"];
                        }
                    }

                    // Emits the final list, which the loop never yields; an empty result leaves
                    // groupList null and yields nothing.
                    if (groupList != null)
                    {
                        yield return groupList;
                    }
                }
            }
        }

        /// <summary>
        /// Not an iterator, so the count runs and the connection is released before the method
        /// returns; it counts the same rows GetActivities reads for that timeline.
        /// </summary>
        public int CountActivities(int timelineId, CancellationToken cancellationToken)
        {
            using (var operation = MainLogger.StartOperation("Counting activities"))
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $"SELECT COUNT(*) FROM Activity WHERE TimelineID = {timelineId}";
                return connection.ExecuteScalar<int>(sql);
            }
        }

        public IEnumerable<SourceActivity> GetActivities(int timelineId, CancellationToken cancellationToken)
        {
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Results are ordered by start time, not ID, so consumers receive activities
                // chronologically.
                var sql = $@"SELECT ID, TimelineID, StartTimeUtc, StartTimeZoneOffset, EndTimeUtc, EndTimeZoneOffset, FolderID, GroupID, Comment 
                             FROM Activity
                             WHERE TimelineID = {timelineId} ORDER BY StartTimeUtc";

                foreach (var row in connection.ExecuteReader(sql))
                {
                    // Times are stored as tick counts; new DateTime(ticks) yields a DateTime whose
                    // Kind is Unspecified, even though the values are UTC.
                    var startTimeUtc = (long) row["StartTimeUtc"];
                    var endTimeUtc = (long) row["EndTimeUtc"];

                    yield return new SourceActivity
                    {
                        ID = (int) row["ID"],
                        TimelineID = (int) row["TimelineID"],
                        StartTimeUtc = new DateTime(startTimeUtc),
                        StartTimeZoneOffset = (double) row["StartTimeZoneOffset"],
                        EndTimeUtc = new DateTime(endTimeUtc),
                        EndTimeZoneOffset = (double) row["EndTimeZoneOffset"],
                        FolderID = (int) row["FolderID"],
                        GroupID = (int?) row["GroupID"],
                        Comment = (string) row["Comment"]
                    };
                }

                // Reached only after the last row has been consumed, so a cancellation requested
                // mid-enumeration is observed here at the end.
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Does no querying; its whole effect is getting a connection from CreateConnection with
        /// the configured path and password, then checking cancellation.
        /// </summary>
        public void AssertPassword(CancellationToken cancellationToken)
        {
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Reads every GroupStatistics row; columns are read by name, so the SELECT * column order
        /// does not matter.
        /// </summary>
        public IEnumerable<SourceDbGroupStatistics> GetGroupStatistics(CancellationToken cancellationToken)
        {
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var sql = $@"SELECT * FROM GroupStatistics";

                var reader = connection.ExecuteReader(sql);
                foreach (var dr in reader)
                {
                    yield return new SourceDbGroupStatistics
                    {
                        Name = (string) dr["Name"],
                        GroupId = (int) dr["GroupId"],
                        Value = (long) dr["Value"],
                        Denied = (bool) dr["Denied"]
                    };
                }

                // As in the other full-table readers, this check runs only if the caller
                // enumerates to the end.
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Reads every TopStatistics row with no ordering; the stored Index column is carried over
        /// for callers to sort by.
        /// </summary>
        public IEnumerable<SourceDbTopStatistics> GetTopStatistics(CancellationToken cancellationToken)
        {
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var sql = $@"SELECT * FROM TopStatistics";

                var reader = connection.ExecuteReader(sql);
                foreach (var dr in reader)
                {
                    yield return new SourceDbTopStatistics
                    {
                        Key = (string) dr["Key"],
                        Title = (string) dr["Title"],
                        Index = (int) dr["Index"]
                    };
                }

                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Only the Name column of GroupStatisticsGroup is mapped; other columns returned by SELECT
        /// * are ignored.
        /// </summary>
        public IEnumerable<SourceDbGroupStatisticsGroup> GetGroupStatisticsGroup(CancellationToken cancellationToken)
        {
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var sql = $@"SELECT * FROM GroupStatisticsGroup";

                var reader = connection.ExecuteReader(sql);
                foreach (var dr in reader)
                {
                    yield return new SourceDbGroupStatisticsGroup
                    {
                        Name = (string) dr["Name"],
                    };
                }

                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Each statistic carries the name of its group in Group, which links it to rows from
        /// GetSourceStatisticsGroups.
        /// </summary>
        public IEnumerable<SourceDbStatistics> GetStatistics(CancellationToken cancellationToken)
        {
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var sql = $@"SELECT * FROM Statistics";

                var reader = connection.ExecuteReader(sql);
                foreach (var dr in reader)
                {
                    yield return new SourceDbStatistics
                    {
                        Key = (string) dr["Key"],
                        Title = (string) dr["Title"],
                        Group = (string) dr["Group"],
                        Index = (int) dr["Index"]
                    };
                }

                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Reads StatisticsGroup rows with their Name, Title and display Index.
        /// </summary>
        public IEnumerable<SourceDbStatisticsGroup> GetSourceStatisticsGroups(CancellationToken cancellationToken)
        {
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var sql = $@"SELECT * FROM StatisticsGroup";

                var reader = connection.ExecuteReader(sql);
                foreach (var dr in reader)
                {
                    yield return new SourceDbStatisticsGroup
                    {
                        Name = (string) dr["Name"],
                        Title = (string) dr["Title"],
                        Index = (int) dr["Index"]
                    };
                }

                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Unlike Activity, Timesheet stores its time columns as DateTime values, so they are cast
        /// directly rather than built from ticks.
        /// </summary>
        public IEnumerable<SourceTimeSheet> GetTimesheets(CancellationToken cancellationToken)
        {
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var sql = $@"SELECT * FROM Timesheet";

                var reader = connection.ExecuteReader(sql);
                foreach (var dr in reader)
                {
                    yield return new SourceTimeSheet()
                    {
                        TimesheetKey = (string) dr["TimesheetKey"],
                        StartTime = (DateTime) dr["StartTime"],
                        EndTime = (DateTime) dr["EndTime"],
                        LastUpdateTime = (DateTime) dr["LastUpdateTime"],
                        ValidFrom = (DateTime) dr["ValidFrom"],
                        ValidTo = (DateTime) dr["ValidTo"],
                        IsActive = (bool) dr["IsActive"],
                        IsGrayed = (bool) dr["IsGrayed"]
                    };
                }

                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// The database column ID maps to Id; PinnedOrderIndex and LastUsageTimeUtc are cast to
        /// nullable types, since a shortcut may be unpinned or never used.
        /// </summary>
        public IEnumerable<SourceTagShortcut> GetTagShortcuts(CancellationToken cancellationToken)
        {
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var sql = $@"SELECT * FROM TagShortcut";

                var reader = connection.ExecuteReader(sql);
                foreach (var row in reader)
                {
                    yield return new SourceTagShortcut()
                    {
                        Id = (int) row["ID"],
                        KeyboardShortcutKey = (string) row["KeyboardShortcutKey"],
                        PathKey = (string) row["PathKey"],
                        Title = (string) row["Title"],
                        IsPinned = (bool) row["IsPinned"],
                        PinnedOrderIndex = (int?) row["PinnedOrderIndex"],
                        LastUsageTimeUtc = (DateTime?) row["LastUsageTimeUtc"],
                    };
                }

                cancellationToken.ThrowIfCancellationRequested();
            }
        }
        
        /// <summary>
        /// Pinned tags are stored as one JSON document under the ExtraData key 'PinnedTags'; the
        /// method returns that document's PinnedTags array, or null when the query yields null.
        /// </summary>
        public SourcePinnedTag[] GetPinnedTags(CancellationToken cancellationToken)
        {
            using (var operation = MainLogger.StartOperation("Deserializing pinned tags controller"))
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = "SELECT Value FROM ExtraData WHERE [Key] = 'PinnedTags'";
                var json = connection.ExecuteScalar<string>(sql);

                if (json == null)
                {
                    return null;
                }
                
                var document = JsonConvert.DeserializeObject<SourcePinnedTagsDocument>(json, JsonSettingsFactory.Create());

                return document.PinnedTags;
            }
        }

        /// <summary>
        /// Same ExtraData pattern as GetPinnedTags, but the whole JSON value is the returned object
        /// rather than a wrapper document.
        /// </summary>
        public SourceLastActiveTagController GetLastActiveTagController(CancellationToken cancellationToken)
        {
            using (var operation = MainLogger.StartOperation("Deserializing last active tag controller"))
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = "SELECT Value FROM ExtraData WHERE [Key] = 'LastActiveTagController'";
                var json = connection.ExecuteScalar<string>(sql);

                return json == null
                    ? null
                    : JsonConvert.DeserializeObject<SourceLastActiveTagController>(json, JsonSettingsFactory.Create());
            }
        }

        /// <summary>
        /// Reads the 'LastStopwatchTagData' ExtraData value; a null scalar gives a null result.
        /// </summary>
        public SourceLastStopwatchTag GetLastStopwatchTag(CancellationToken cancellationToken)
        {
            using (var operation = MainLogger.StartOperation("Deserializing last stopwatch tag"))
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = "SELECT Value FROM ExtraData WHERE [Key] = 'LastStopwatchTagData'";
                var json = connection.ExecuteScalar<string>(sql);

                return json == null
                    ? null
                    : JsonConvert.DeserializeObject<SourceLastStopwatchTag>(json, JsonSettingsFactory.Create());
            }
        }

        /// <summary>
        /// Reads the 'LastTimerDurations' ExtraData value the same way; the JSON must fit
        /// SourceLastTimerDurations under the shared serializer settings.
        /// </summary>
        public SourceLastTimerDurations GetLastTimerDurations(CancellationToken cancellationToken)
        {
            using (var operation = MainLogger.StartOperation("Deserializing last timer durations"))
            using (var connection = CreateConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = "SELECT Value FROM ExtraData WHERE [Key] = 'LastTimerDurations'";
                var json = connection.ExecuteScalar<string>(sql);

                return json == null
                    ? null
                    : JsonConvert.DeserializeObject<SourceLastTimerDurations>(json, JsonSettingsFactory.Create());
            }
        }
    }
}
