using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using Xunit;

namespace Migrator.Tests
{
    public class SourceReaderTests
    {
        private static readonly CancellationToken None = CancellationToken.None;

        [Fact]
        public void TheReaderGivesTheSampleValuesThroughTheStandIn()
        {
            var reader = SourceDatabaseReader.Instantiate(Sqlite.CreateSample(Path.Combine(TestFolder.Create(), "sample.sdf")), null);

            var calendar = reader.GetSourceTimelines(None).Single(t => t.TimelineId == 5);
            Assert.Equal(new object[] { "CalendarTimeline", "Calendar", "Calendar/5", 15 }, new object[] { calendar.TypeName, calendar.GenericTypeName, calendar.Key, calendar.UpdateInterval });

            var page = reader.GetSourceActivities(3, None).First();
            Assert.Equal(new object[] { 6, "Example page", 7, 60d }, new object[] { page.ActivityId, page.DisplayName, page.GroupId, page.StartTime.Offset.TotalMinutes });
            Assert.Contains("<RelatedActivityId>4</RelatedActivityId>", page.TextData);

            Assert.Equal(new[] { 9, 10 }, reader.ReadGroupLists(new[] { 1 }, None).Single().GroupIds);
            Assert.Equal(new[] { 1, 2 }, reader.GetSourceGroups(new[] { "Active", "Away" }, None).Select(g => g.GroupId));
            Assert.Equal(new[] { "WebSite", "File" }, reader.GetSourceFolders(new[] { "WebSite", "File" }, None).Select(f => f.Key));
            Assert.Equal(25, reader.GetSourceSetting("LastTimerDurations", None));
            Assert.Equal("focus", reader.GetLastPomodoroTag(None).LastWorkNotes);
            Assert.Equal(new[] { "report", "meeting" }, reader.GetRecentSearches(None).Searches);
            Assert.Equal(new[] { 3, 4 }, reader.ReadTagSourceInstanceDocuments(None).Where(d => d.ServiceProviderId != "url").Select(d => d.DocumentId).Take(2));
            Assert.Null(reader.ReadTagSourceDocument(7, None));
        }

        [Fact]
        public void ASourceMadeWithAPasswordOpensOnlyWithIt()
        {
            var path = Sqlite.CreateSample(Path.Combine(TestFolder.Create(), "sample.sdf"), "CREATE TABLE __SqlCePassword (Password NVARCHAR); INSERT INTO __SqlCePassword VALUES ('p;w''d');");

            SourceDatabaseReader.Instantiate(path, "p;w'd").AssertPassword(None);
            Assert.Throws<SqlCeException>(() => SourceDatabaseReader.Instantiate(path, "other").AssertPassword(None));
            Assert.Throws<SqlCeException>(() => SourceDatabaseReader.Instantiate(path, null).AssertPassword(None));
        }
    }
}
