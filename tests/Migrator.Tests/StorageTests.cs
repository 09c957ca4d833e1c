using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.AppSettings;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.DatabaseInitialization;
using Shared.Storage.DocumentDb;
using Shared.Storage.Sqlite;
using Shared.Storage.Sqlite.DocumentDb;
using Shared.Storage.Sqlite.Sequences;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Xunit;

namespace Migrator.Tests
{
    /// <summary>
    /// The storage as the container builds it, on a new SQLite database.
    /// </summary>
    public class StorageTests
    {
        private static readonly CancellationToken None = CancellationToken.None;
        private readonly SqliteDatabaseProvider databaseProvider = new SqliteDatabaseProvider();
        private readonly string databasePath = Path.Combine(TestFolder.Create(), "target.db");

        public StorageTests()
        {
            databaseProvider.Configure(new SqliteConnectionStringFactory().Create(databasePath, "", true));
            new DatabaseInitializationService(databaseProvider).StartAsync(None).Wait();
        }

        private SqlDocumentDatabase NewSqlDocumentDatabase() => new SqlDocumentDatabase(new SqliteDocumentDatabaseProvider(databaseProvider), new SqliteSequence());

        [Fact]
        public async Task ADocumentReadsBackWithItsMetadataAndAnUpdateReplacesIt()
        {
            var sqlDocumentDatabase = NewSqlDocumentDatabase();
            var statisticsDatabase = new StatisticsDatabase(new DocumentDatabase(sqlDocumentDatabase));

            var created = await statisticsDatabase.SaveAsync(new StatisticsGroupDto("Work", 0, 1, null, null, new StatisticsDto[0]), None);
            var updated = await statisticsDatabase.SaveAsync(created.Update("Office", 0, 2, null, null, new StatisticsDto[0]), None);

            Assert.NotEqual(0, created.StatisticsGroupId);
            Assert.NotEqual(created.Timestamp, updated.Timestamp);
            StatisticsGroupDto[] stored;
            using (var transaction = await sqlDocumentDatabase.BeginTransactionAsync(None))
                stored = await sqlDocumentDatabase.GetAsync<StatisticsGroupDto>(transaction, DocumentQuery.All, None);
            var group = Assert.Single(stored);
            Assert.Equal(new object[] { created.StatisticsGroupId, "Office", updated.Timestamp, updated.UpdatedUtcTime }, new object[] { group.StatisticsGroupId, group.Name, group.Timestamp, group.UpdatedUtcTime });
            Assert.True(DateTime.UtcNow - group.UpdatedUtcTime < TimeSpan.FromMinutes(1));

            // A write that does not carry the stored timestamp is refused.
            await Assert.ThrowsAsync<DocumentConcurrencyException>(() => statisticsDatabase.SaveAsync(created, None));
        }

        [Fact]
        public async Task AChangeLogsChangesAndContentReadBackInSequenceOrderAndASequenceKeepsItsValue()
        {
            var sqlDocumentDatabase = NewSqlDocumentDatabase();
            var timelineDatabaseProvider = new SqlTimelineDatabaseProvider();
            var timelineService = new TimelineService(sqlDocumentDatabase, timelineDatabaseProvider);
            var targetCoreDatabase = new TargetCoreDatabase(sqlDocumentDatabase, timelineDatabaseProvider);

            using (var transaction = await timelineService.BeginTransactionAsync(None))
            {
                await timelineService.CreateTimelineAsync(transaction, "log", "Applications", new ViewTimeline(), None);
                foreach (var entityId in new[] { 30, 10, 20 })
                {
                    var sequence = await timelineService.AddChangeAsync(transaction, "log", new Change { EntityId = entityId, EntityName = "Group" }, None);
                    await targetCoreDatabase.CreateContentRowAsync(transaction, "log", 100 + sequence, new[] { (byte)entityId }, None);
                    await targetCoreDatabase.CreateChangeRowAsync(transaction, "log", sequence, 100 + sequence, None);
                }

                await targetCoreDatabase.SetSequenceAsync(transaction, "log.EntityId", 30, None);
                await targetCoreDatabase.SetSequenceAsync(transaction, "log.EntityId", 5, None);
                Assert.Equal("log", (await targetCoreDatabase.GetChangeLogAsync(transaction, "log", None)).Name);
                await transaction.CommitAsync(None);
            }

            databaseProvider.Close();
            var rows = Sqlite.Query(databasePath, "select c.LocalSequence, c.EntityId, t.Content from [Changes_log] c join [Content_log] t on t.Id = c.ContentId order by c.LocalSequence");
            Assert.Equal(new[] { "1 30 30", "2 10 10", "3 20 20" }, rows.Select(row => $"{row[0]} {row[1]} {((byte[])row[2])[0]}"));
            Assert.Equal(30L, Sqlite.Scalar(databasePath, "select Value from TimelineDbSequence where Id = 'log.EntityId'"));
        }

        [Fact]
        public async Task SavedSettingsAreThereAfterARestartUnderTheValuesOfTheRun()
        {
            var dataFolder = TestFolder.Create();
            var startSettings = new DynamicSettings().Set(ManicTimeConstants.LocalDataFolderPropertyName, dataFolder);
            var source = new MigratorSettingsSourceSource(startSettings);
            using (var updater = await new GlobalAppSettings(source, source).CreateGlobalSettingsUpdaterAsync(None))
            {
                updater.Set(ManicTimeConstants.DatabaseConnectionPropertyName, "saved");
                updater.Set(ManicTimeConstants.DatabaseFileNamePropertyName, "saved.sdf");
                await updater.SaveAsync(None);
            }

            var restarted = GlobalAppSettings.WithSavedValues(startSettings.Set(ManicTimeConstants.DatabaseFileNamePropertyName, "given.sdf"));
            var snapshot = new GlobalAppSettings(new MigratorSettingsSourceSource(restarted), source).GlobalSettingsSnapshot();
            Assert.Equal("saved", snapshot.Get<string>(ManicTimeConstants.DatabaseConnectionPropertyName));
            Assert.Equal("given.sdf", snapshot.GetValue(ManicTimeConstants.DatabaseFileNamePropertyName));
        }
    }
}
