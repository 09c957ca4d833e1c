/*
 * Reads the source database for the migration, turning rows of timelines, activities, folders,
 * groups, settings, servers, tag sources and cache documents into source snapshots, and pinned
 * tags, statistics and servers into target DTOs. The sequence readers are iterators. Each opens
 * its connection on the first MoveNext and disposes it when enumeration ends or the enumerator is
 * disposed, so nothing is queried until a caller enumerates. GetServerAddresses and
 * GetActiveServer build their dictionaries with ToDictionary inside the using block, so those rows
 * are fully read before the connection closes. Both group lookups share ReadSourceGroups, and
 * every IN list is built by ParameterList and Parameters, whose names must line up.
 * GetActiveServer also records each server's target id in the MigrationInfo it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.PinnedTags;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Server;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks;
using ManicTime.Client.Win.Migrator.Infrastructure;
using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Compared ordinally and case-sensitively with each server's status in GetActiveServer;
        /// only an exact match marks a server as active and passes it to SetPrimaryServer.
        /// </summary>
        private const string ActiveServerStatus = "Active";
        /// <summary>
        /// Name of the Settings row whose whole-number value GetActiveServer returns as the first
        /// item of its tuple.
        /// </summary>
        private const string LastViewedTagSourceSettingName = "LastViewedTagSourceId";
        /// <summary>
        /// The column order here fixes the row indexes ReadSourceGroups casts: Id is row[0],
        /// ColorValue row[2], FolderId row[5], [Key] row[7] and SkipColor row[9]. Reordering or
        /// inserting a column shifts every later cast.
        /// </summary>
        private const string SourceGroupColumns = "Id, Name, ColorValue, Icon16, Icon32, FolderId, TextData, [Key], DeleteWhenNotUsed, SkipColor";

        /// <summary>
        /// Lazy: nothing, not even the connection, runs until the first MoveNext. Cancellation is
        /// checked once, before the query, and not again between rows.
        /// </summary>
        public IEnumerable<SourceTimeline> GetSourceTimelines(CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = "SELECT TimelineId, TypeName, DisplayName, DisplayOrder, GenericTypeName, SourceTypeName, SourceAddress, UpdateInterval, TextData, [Key] FROM MTG_Timeline";
                foreach (var row in connection.ExecuteReader(sql))
                {
                    // Values are cast, not converted, so each column must come back as exactly int
                    // or string. Key is not a constructor argument, so it is set through its
                    // property from the tenth column.
                    yield return new SourceTimeline((int) row[0], (string) row[1], (string) row[2], (int) row[3], (string) row[4], (string) row[5], (string) row[6], (int) row[7], (string) row[8])
                    {
                        Key = (string) row[9]
                    };
                }
            }
        }

        /// <summary>
        /// The activities of one timeline in start time order; the offsets are in minutes.
        /// </summary>
        public IEnumerable<SourceActivity> GetSourceActivities(int timelineId, CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // The sort is on the stored StartTime column alone, so the offsets play no part in
                // the order.
                var sql = @"SELECT Id, Caption, TimeLineGroupId, TimeLineGroupListId, StartTime, StartTimeOffset, EndTime, EndTimeOffset, Details
                            FROM TimeLinePeriod WHERE TimelineId = @timelineId ORDER BY StartTime";
                foreach (var row in connection.ExecuteReader(sql, new KeyValuePair<string, object>("timelineId", timelineId)))
                {
                    // Checked for every row, so a long timeline can be abandoned mid-stream; the
                    // exception surfaces from the caller's MoveNext.
                    cancellationToken.ThrowIfCancellationRequested();
                    // A missing offset counts as zero minutes: an offset of 120 gives +02:00, and
                    // null gives +00:00. DateTimeOffset throws when the offset is beyond ±14
                    // hours, when the DateTime's Kind is Utc with a non-zero offset, or when the
                    // Kind is Local with an offset other than the machine's.
                    yield return new SourceActivity(
                        (int) row[0],
                        (string) row[1],
                        (int?) row[2],
                        (int?) row[3],
                        new DateTimeOffset((DateTime) row[4], TimeSpan.FromMinutes((int?) row[5] ?? 0)),
                        new DateTimeOffset((DateTime) row[6], TimeSpan.FromMinutes((int?) row[7] ?? 0)),
                        (string) row[8]);
                }
            }
        }

        /// <summary>
        /// Folders whose key is one of the key hashes.
        /// </summary>
        public IEnumerable<SourceFolder> GetSourceFolders(string[] keyHashes, CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Matches on TimelineDetailLevel, the same column whose value becomes each
                // folder's key. With three hashes the list reads @key0, @key1, @key2, the same
                // names Parameters gives the values.
                var sql = $"SELECT ID, Path, ParentFolderID, TimelineDetailLevel FROM MTG_Folder WHERE TimelineDetailLevel IN ({ParameterList("key", keyHashes.Length)})";
                foreach (var row in connection.ExecuteQuery(sql, Parameters("key", keyHashes)))
                    yield return new SourceFolder(Convert.ToInt32(row[0]), Convert.ToString(row[1]), Convert.ToInt32(row[2]), Convert.ToString(row[3]));
            }
        }

        /// <summary>
        /// Groups whose key is one of the key hashes.
        /// </summary>
        public IEnumerable<SourceGroup> GetSourceGroups(string[] keyHashes, CancellationToken cancellationToken)
        {
            // The condition text holds only placeholders; the hashes themselves travel as
            // parameters.
            return ReadSourceGroups($"[Key] IN ({ParameterList("key", keyHashes.Length)})", Parameters("key", keyHashes), cancellationToken);
        }

        public IEnumerable<SourceGroup> ReadGroups(int[] groupIds, CancellationToken cancellationToken)
        {
            // Same as GetSourceGroups but selects by group id. Both go through ReadSourceGroups,
            // so the column list and the row mapping are shared.
            return ReadSourceGroups($"Id IN ({ParameterList("id", groupIds.Length)})", Parameters("id", groupIds), cancellationToken);
        }

        /// <summary>
        /// The condition is pasted into the WHERE clause as text, so its placeholders must carry
        /// the same names as the parameters passed with it.
        /// </summary>
        private IEnumerable<SourceGroup> ReadSourceGroups(string condition, KeyValuePair<string, object>[] parameters, CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                foreach (var row in connection.ExecuteQuery($"SELECT {SourceGroupColumns} FROM TimeLineGroup WHERE {condition}", parameters))
                {
                    // A null colour becomes 0, and a null DeleteWhenNotUsed or SkipColor becomes
                    // false. FolderId keeps null, which the group treats as sitting in no folder.
                    yield return new SourceGroup(
                        (int) row[0],
                        (string) row[1],
                        (int?) row[2] ?? 0,
                        (byte[]) row[3],
                        (byte[]) row[4],
                        (int?) row[5],
                        (string) row[6],
                        (string) row[7],
                        (bool?) row[8] ?? false,
                        (bool?) row[9] ?? false);
                }
            }
        }

        /// <summary>
        /// A numeric setting; null when the setting is missing or holds no whole number.
        /// </summary>
        public int? GetSourceSetting(string settingName, CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            {
                var value = connection.ExecuteScalar<string>(
                    "SELECT TOP 1 [StoredValue] FROM [Settings] WHERE [SettingName] = @settingName",
                    new KeyValuePair<string, object>("settingName", settingName));
                // int.TryParse fails on null, empty or non-integer text and on values beyond int
                // range, giving null. For example "42" gives 42, while "4.5" or "abc" give null.
                return int.TryParse(value, out var number) ? number : (int?)null;
            }
        }

        /// <summary>
        /// The address of each server by its id: its IP address, else its computer name.
        /// </summary>
        public Dictionary<int, string> GetServerAddresses(CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            {
                // A repeated ServerId makes ToDictionary throw ArgumentException. Each address
                // falls back to the computer name only when IpAddress is null: IpAddress null and
                // ComputerName "PC1" gives "PC1".
                return connection.ExecuteQuery("SELECT [ServerId], [IpAddress], [ComputerName] FROM [Servers]")
                    .ToDictionary(row => (int) row[0], row => (string) row[1] ?? (string) row[2]);
            }
        }

        /// <summary>
        /// The last viewed tag source id and the servers as settings, their tokens protected again
        /// for this user. The servers' target ids are noted in the migration info; an active server
        /// becomes its primary server.
        /// </summary>
        public Tuple<int?, ServerDto[]> GetActiveServer(MigrationContext protector, MigrationInfo migrationInfo, CancellationToken cancellationToken)
        {
            Dictionary<string, int> serverIds;
            // The row ids are read into a dictionary keyed by GUID, and this connection is closed
            // before GetServers runs. Each server can then be matched to its row id. A repeated
            // GUID makes ToDictionary throw.
            using (var connection = OpenConnection(cancellationToken))
            {
                serverIds = connection.ExecuteQuery("SELECT [ServerId], [ServerGUID] FROM [Servers]")
                    .ToDictionary(row => (string) row[1], row => (int) row[0]);
            }

            var servers = new List<ServerDto>();
            foreach (var server in GetServers(cancellationToken))
            {
                // Throws KeyNotFoundException when GetServers returns a server whose GUID has no
                // row in Servers.
                var serverId = serverIds[server.Guid];
                // The address follows the same IP-else-computer-name rule as GetServerAddresses. A
                // null token stays null instead of being passed to Protect.
                var serverDto = new ServerDto(
                    server.Guid,
                    server.Name,
                    server.IpAddress ?? server.ComputerName,
                    server.Status == ActiveServerStatus,
                    server.AuthenticationToken == null ? null : protector.Protect(server.AuthenticationToken));

                // This is an indexer assignment, so a source id met twice keeps the last target id
                // instead of throwing.
                migrationInfo.SourceServerIdToTargetServerIdMap[serverId] = serverDto.Id;
                // SetPrimaryServer is called for every active server in turn, so with several
                // active servers it is called several times.
                if (serverDto.IsActive)
                    migrationInfo.SetPrimaryServer(serverId);
                servers.Add(serverDto);
            }

            // The setting read opens its own connection after the server loop. It is null when the
            // setting is missing or is not a whole number.
            return Tuple.Create(GetSourceSetting(LastViewedTagSourceSettingName, cancellationToken), servers.ToArray());
        }

        /// <summary>
        /// Null when the source holds no pinned tags.
        /// </summary>
        public PinnedTag[] ReadPinnedTags(CancellationToken cancellationToken)
        {
            // The null-conditional keeps a null result from GetPinnedTags as null, while an empty
            // sequence gives an empty array.
            return GetPinnedTags(cancellationToken)?.Select(tag => new PinnedTag(tag.Tags, tag.Notes)).ToArray();
        }

        public LastActiveTagController GetLastActiveTag(CancellationToken cancellationToken)
        {
            return GetLastActiveTagController(cancellationToken);
        }

        /// <summary>
        /// Each statistics group with its statistics, both in their index order.
        /// </summary>
        public StatisticsGroupDto[] GetStatisticsGroups(CancellationToken cancellationToken)
        {
            // Read once into an array, so each group's filter scans memory instead of enumerating
            // GetStatistics again for every group.
            var statistics = GetStatistics(cancellationToken).ToArray();
            // Groups and their statistics are sorted by Index, and OrderBy is stable, so equal
            // indexes keep their read order: groups indexed 2 and 1 come out as 1, 2. A statistic
            // joins a group when its Group equals the group's Name exactly; a statistic whose
            // Group names no group is left out.
            return GetSourceStatisticsGroups(cancellationToken)
                .OrderBy(group => group.Index)
                .Select(group => new StatisticsGroupDto(
                    group.Title,
                    0,
                    group.Index,
                    null,
                    null,
                    statistics
                        .Where(statistic => statistic.Group == group.Name)
                        .OrderBy(statistic => statistic.Index)
                        .Select(statistic => StatisticsDto.CreateGroupStatisticsDto(statistic.Key, statistic.Title, 0, null, null, new StatisticsGroupKeyDto[0], new string[0], null, true))
                        .ToArray()))
                .ToArray();
        }

        public IEnumerable<SourceTagSourceInstanceDocument> ReadTagSourceInstanceDocuments(CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            {
                foreach (var row in connection.ExecuteReader("SELECT Id, Definition, Data FROM TagSource"))
                {
                    var document = JsonConvert.DeserializeObject<SourceTagSourceInstanceDocument>((string) row[1], JsonSettingsFactory.Create());
                    // DocumentId is set after deserialization, so the row Id always replaces any
                    // value in the JSON, and the document's Id returns it. The Data bytes are then
                    // handed with the document to SourceTagCompatibility.Convert before it is
                    // yielded.
                    document.DocumentId = (int) row[0];
                    SourceTagCompatibility.Convert(document, (byte[]) row[2]);
                    yield return document;
                }
            }
        }

        /// <summary>
        /// Null when the source has no tag source with that id.
        /// </summary>
        public SourceTagSourceDocumentBase ReadTagSourceDocument(int tagSourceId, CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            {
                // Only checks that the id exists; the returned document carries the id and nothing
                // else from the row.
                var id = connection.ExecuteScalar<int?>("SELECT Id FROM TagSource WHERE Id = @id", new KeyValuePair<string, object>("id", tagSourceId));
                return id.HasValue ? new SourceTagSourceDocument(id.Value) : null;
            }
        }

        public IEnumerable<SourceTagSourceInstanceCacheDocument> ReadTagSourceInstanceCacheDocuments(CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            {
                foreach (var row in connection.ExecuteReader("SELECT TagSourceInstanceId, Document FROM TagSourceCache"))
                {
                    var document = JsonConvert.DeserializeObject<SourceTagSourceInstanceCacheDocument>((string) row[1], JsonSettingsFactory.Create());
                    // Set after deserialization, so the row's instance id replaces anything the
                    // JSON held.
                    document.TagSourceInstanceId = (int) row[0];
                    yield return document;
                }
            }
        }

        public FreshBooksDailyTimeEntryPerProjectDocument[] GetFreshBooksDailyTimeEntryPerProjects(CancellationToken cancellationToken)
        {
            // Rows with a null document are skipped instead of deserialized, and each remaining
            // one gets its own settings from JsonSettingsFactory.
            return GetFreshBooksDailyTimeEntryPerProjectDocuments(cancellationToken)
                .Where(row => row.Document != null)
                .Select(row => JsonConvert.DeserializeObject<FreshBooksDailyTimeEntryPerProjectDocument>(row.Document, JsonSettingsFactory.Create()))
                .ToArray();
        }

        private static string ParameterList(string name, int count)
        {
            return string.Join(", ", Enumerable.Range(0, count).Select(i => "@" + name + i));
        }

        /// <summary>
        /// Pairs each value with the name ParameterList gave its position, without the @ prefix.
        /// For example ("id", [7, 9]) gives id0=7 and id1=9; both helpers must be called with the
        /// same name and count.
        /// </summary>
        private static KeyValuePair<string, object>[] Parameters<T>(string name, T[] values)
        {
            return values.Select((value, i) => new KeyValuePair<string, object>(name + i, value)).ToArray();
        }
    }
}
