/*
 * Reads legacy settings and records from a SQL Server Compact database so they can be migrated.
 * Single JSON values are read from the Settings table, row sets from Groups, GroupCaches, Servers,
 * ServerDocuments, TimelineShares and a FreshBooks plugin table, and a number from Sequences.
 * Every public method gets its own connection from OpenConnection and disposes it when it is done.
 * The IEnumerable methods are iterators: the query runs only when enumeration starts, and the
 * connection and reader stay open until enumeration ends or the enumerator is disposed, so callers
 * should finish or dispose each sequence. Cancellation is checked before opening, after querying
 * and before each row.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using Newtonsoft.Json;
using Oblatix.ManicTime.Shared.Database;
using ManicTime.Client.Win.Migrator.Infrastructure;
using Logging = Oblatix.ManicTime.Client.Win.Logging;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Looks up the Settings row named LastTimerDurations and turns its JSON text into a
        /// SourceLastPomodoroTag. When the scalar comes back null, the connection is disposed and
        /// the method returns null instead of deserializing.
        /// </summary>
        public SourceLastPomodoroTag GetLastPomodoroTag(CancellationToken cancellationToken)
        {
            using (Logging.Logger.CreateMethodScope())
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // TOP 1 without ORDER BY means that if several rows share the setting name, only
                // one of them is read, and which one is not fixed.
                var storedValueData =
                    connection.ExecuteScalar<string>(
                        @"SELECT TOP 1 [StoredValue] FROM [Settings] WHERE [SettingName] ='LastTimerDurations'");
                // Json.NET throws on malformed JSON, so a corrupt stored value ends the call with
                // an exception rather than returning null.
                if (storedValueData != null)
                    return JsonConvert.DeserializeObject<SourceLastPomodoroTag>(storedValueData);
            }

            return null;
        }

        /// <summary>
        /// Uses the same scalar-then-deserialize pattern as GetLastPomodoroTag, keyed on
        /// TimelineRecentSearches. It returns null when no stored value comes back.
        /// </summary>
        public SourceRecentSearches GetRecentSearches(CancellationToken cancellationToken)
        {
            using (Logging.Logger.CreateMethodScope())
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var storedValueData =
                    connection.ExecuteScalar<string>(
                        @"SELECT TOP 1 [StoredValue] FROM [Settings] WHERE [SettingName] ='TimelineRecentSearches'");
                if (storedValueData != null)
                    return JsonConvert.DeserializeObject<SourceRecentSearches>(storedValueData);
            }

            return null;
        }

        /// <summary>
        /// Uses the same pattern for QuickBooksExportSettings. Only the setting name and the target
        /// type differ, so a change to one of these three readers usually belongs in all three.
        /// </summary>
        public SourceQuickBooksExportSettings GetQuickBooksExportSettings(CancellationToken cancellationToken)
        {
            using (Logging.Logger.CreateMethodScope())
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var storedValueData =
                    connection.ExecuteScalar<string>(
                        @"SELECT TOP 1 [StoredValue] FROM [Settings] WHERE [SettingName] ='QuickBooksExportSettings'");
                if (storedValueData != null)
                    return JsonConvert.DeserializeObject<SourceQuickBooksExportSettings>(storedValueData);
            }

            return null;
        }

        /// <summary>
        /// Yields one SourceTimeline per Groups row. The positional indices 0 to 3 follow the
        /// column order in the SELECT, so reordering or inserting a column there shifts every index
        /// below it.
        /// </summary>
        public IEnumerable<SourceTimeline> ReadGroupTimelines(CancellationToken cancellationToken)
        {
            using (Logging.Logger.CreateMethodScope())
            using (var connection = OpenConnection(cancellationToken))
            using (var reader = connection.ExecuteReader(@"select [GroupID],[DisplayName],[CreatedStamp],[ModifiedStamp] from Groups"))
            {
                // Checked once the query has executed, so a cancel that arrives while the reader
                // is being opened stops the method before any row is returned.
                cancellationToken.ThrowIfCancellationRequested();

                while (reader.Read())
                {
                    // Checked before each row, so a long enumeration stops between rows and the
                    // using blocks dispose the reader and connection as the exception unwinds.
                    cancellationToken.ThrowIfCancellationRequested();

                    // A direct cast such as (string) or (long?) only succeeds when the column
                    // value is exactly that type. The nullable casts therefore only widen the
                    // declared type and do not absorb a DBNull value.
                    yield return new SourceTimeline()
                    {
                        Guid = (string)reader[0],
                        Name = (string)reader[1],
                        Created = (long?)reader[2],
                        Modified = (long?)reader[3]
                    };
                }
            }
        }

        /// <summary>
        /// Reads the same Groups table as ReadGroupTimelines, so each group row yields both a timeline
        /// and a tag source document. GroupID becomes the tag source name.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceDocument> GetTagSourceInstanceDocuments(CancellationToken cancellationToken)
        {
            // Opens its own connection and runs its own query rather than sharing the
            // ReadGroupTimelines reader. The two enumerations are independent and can be run
            // separately or side by side.
            using (Logging.Logger.CreateMethodScope())
            using (var connection = OpenConnection(cancellationToken))
            using (var reader = connection.ExecuteReader(@"select [GroupID],[IsTimerInUse],[LastUsedStamp],[IsReadOnly],[PromoteActiveLayerCount],[SerializedObject] from Groups"))
            {
                cancellationToken.ThrowIfCancellationRequested();

                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    yield return new SourceTagSourceInstanceDocument()
                    {
                        TagSourceName = (string)reader[0],
                        IsTimerInUse = (long?)reader[1],
                        LastUsedStamp = (long?)reader[2],
                        IsReadOnly = (long?)reader[3],
                        PromoteActiveLayerCount = (long?)reader[4],
                        SerializedObject = (string)reader[5]
                    };
                }
            }
        }

        /// <summary>
        /// Yields one cache document per GroupCaches row. GroupID is mapped to TagSourceName in the
        /// same way GetTagSourceInstanceDocuments maps it, so cache entries link to tag source
        /// documents by that name.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceCacheDocument> GetTagSourceInstanceCacheDocuments(CancellationToken cancellationToken)
        {
            using (Logging.Logger.CreateMethodScope())
            using (var connection = OpenConnection(cancellationToken))
            using (var reader = connection.ExecuteReader(@"select [GroupID],[LayerCacheKey],[SerializedObject] from GroupCaches"))
            {
                cancellationToken.ThrowIfCancellationRequested();

                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    yield return new SourceTagSourceInstanceCacheDocument()
                    {
                        TagSourceName = (string)reader[0],
                        LayerCacheKey = (string)reader[1],
                        SerializedObject = (string)reader[2]
                    };
                }
            }
        }

        /// <summary>
        /// Reads all sixteen listed Servers columns into SourceServer. The index on each assignment
        /// must match the position of the column in the SELECT list, where index 15 is
        /// ModifiedStamp.
        /// </summary>
        public IEnumerable<SourceServer> GetServers(CancellationToken cancellationToken)
        {
            using (Logging.Logger.CreateMethodScope())
            using (var connection = OpenConnection(cancellationToken))
            using (var reader = connection.ExecuteReader(@"select [ServerGUID],[ServerName],[ComputerName],[IpAddress],[LastPingStamp],[TimelineCount],[IsTaggingEnabled],[RequestMessage],[RequestMessageSentStamp],[ServerStatus],[AuthenticationToken],[TaggingGUID],[ServerInfoGUID],[ServerInfo],[CreatedStamp],[ModifiedStamp] from [Servers]"))
            {
                // Same cancellation point as in the other readers: after the query, before the
                // first Read.
                cancellationToken.ThrowIfCancellationRequested();

                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    yield return new SourceServer()
                    {
                        Guid = (string)reader[0],
                        Name = (string)reader[1],
                        ComputerName = (string)reader[2],
                        IpAddress = (string)reader[3],
                        LastPing = (long?)reader[4],
                        TimelineCount = (long?)reader[5],
                        IsTaggingEnabled = (long?)reader[6],
                        RequestMessage = (string)reader[7],
                        RequestMessageSent = (long?)reader[8],
                        Status = (string)reader[9],
                        AuthenticationToken = (string)reader[10],
                        TaggingGuid = (string)reader[11],
                        ServerInfoGuid = (string)reader[12],
                        ServerInfo = (string)reader[13],
                        Created = (long?)reader[14],
                        Modified = (long?)reader[15]
                    };
                }
            }
        }

        /// <summary>
        /// Pairs each ServerGuid with its Data text. Data is passed on as raw text and is not
        /// parsed here.
        /// </summary>
        public IEnumerable<SourceServerDocument> GetServerDocuments(CancellationToken cancellationToken)
        {
            using (Logging.Logger.CreateMethodScope())
            using (var connection = OpenConnection(cancellationToken))
            using (var reader = connection.ExecuteReader(@"select [ServerGuid],[Data] from [ServerDocuments]"))
            {
                cancellationToken.ThrowIfCancellationRequested();

                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    yield return new SourceServerDocument()
                    {
                        ServerGuid = (string)reader[0],
                        Data = (string)reader[1]
                    };
                }
            }
        }

        /// <summary>
        /// Yields one SourceTimelineShare per TimelineShares row, with twelve positional columns in
        /// the SELECT order.
        /// </summary>
        public IEnumerable<SourceTimelineShare> GetTimelineShares(CancellationToken cancellationToken)
        {
            using (Logging.Logger.CreateMethodScope())
            using (var connection = OpenConnection(cancellationToken))
            using (var reader = connection.ExecuteReader(@"select [TimelineShareId],[ServerGuid],[TimelineName],[Guid],[CreatedStamp],[SyncedStamp],[LastSyncTriggeredStamp],[ShareNamePattern],[ShareName],[Repository],[HasTagSourceInstance],[IsLocal] from [TimelineShares]"))
            {
                cancellationToken.ThrowIfCancellationRequested();

                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    yield return new SourceTimelineShare()
                    {
                        TimelineShareId = reader[0] as int?,
                        ServerGuid = (string)reader[1],
                        TimelineName = (string)reader[2],
                        Guid = (string)reader[3],
                        CreatedStamp = (long?)reader[4],
                        SyncedStamp = (long?)reader[5],
                        LastSyncTriggeredStamp = (long?)reader[6],
                        ShareNamePattern = (string)reader[7],
                        ShareName = (string)reader[8],
                        Repository = (string)reader[9],
                        HasTagSourceInstance = (long?)reader[10],
                        IsLocal = (long?)reader[11]
                    };
                }
            }
        }

        /// <summary>
        /// The table name is built by interpolating FreshBooksConstants.PluginName into the SQL
        /// text. The key prefix is passed as a parameter whose name is the constant's own
        /// identifier, produced by nameof for both the placeholder and the KeyValuePair, so the two
        /// names always agree.
        /// </summary>
        public IEnumerable<SourceFreshBooksDailyTimeEntryPerProjectDocument>
            GetFreshBooksDailyTimeEntryPerProjectDocuments(CancellationToken cancellationToken)
        {
            // LIKE treats the parameter value as a pattern, so any % or _ characters in the prefix
            // constant act as wildcards when Key values are matched.
            using (Logging.Logger.CreateMethodScope())
            using (var connection = OpenConnection(cancellationToken))
            using (var reader = connection.ExecuteReader($@"SELECT [ClassId], [Document] FROM PluginData_{FreshBooksConstants.PluginName} WHERE [Key] LIKE @{nameof(FreshBooksConstants.FreshBooksDailyTimeEntryPerProjectDocumentKeyPrefix)}", new KeyValuePair<string, object>(nameof(FreshBooksConstants.FreshBooksDailyTimeEntryPerProjectDocumentKeyPrefix), FreshBooksConstants.FreshBooksDailyTimeEntryPerProjectDocumentKeyPrefix)))
            {
                cancellationToken.ThrowIfCancellationRequested();

                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    yield return new SourceFreshBooksDailyTimeEntryPerProjectDocument()
                    {
                        ClassId = (string)reader[0],
                        Document = (string)reader[1]
                    };
                }
            }
        }

        /// <summary>
        /// Reads a single Sequences value by key through a parameterized query. This is not an
        /// iterator, so the connection is closed before the value reaches the caller.
        /// </summary>
        public int? GetSequenceValue(string sequenceName, CancellationToken cancellationToken)
        {
            // The same constant string is used both as the command and in the log scope text, so
            // the logged query matches the one executed.
            const string SelectCommand = @"SELECT [Value] FROM [Sequences] WHERE [Key] = @Key";

            using (Logging.Logger.CreateMethodScope($"SelectQuery: {SelectCommand} ({sequenceName})"))
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // The value is requested as int?, which leaves room for a null result when no row
                // matches the key.
                return connection.ExecuteScalar<int?>(SelectCommand, new KeyValuePair<string, object>("Key", sequenceName));
            }
        }

        /// <summary>
        /// Creates and opens a connection that the caller owns and must dispose, as every method
        /// here does with using. Inside the iterator methods this call runs on the first MoveNext,
        /// not when the method is called.
        /// </summary>
        private SqlCeConnection OpenConnection(CancellationToken cancellationToken)
        {
            using (Logging.Logger.CreateMethodScope())
            {
                // Checked before the connection is created, so a token that is already cancelled
                // never opens the database.
                cancellationToken.ThrowIfCancellationRequested();

                // connectionString is a field of this class that every reader method shares
                // through this helper.
                var connection = new SqlCeConnection(connectionString);

                connection.Open();

                return connection;
            }
        }
    }
}
