/*
 * Checks what a migration of the sample source writes to the target database. SampleMigration is
 * an xUnit class fixture: its constructor runs the migrator once under the default source name and
 * keeps the exit code, the printed output and the target path. MigrationTests reads that shared
 * result through the fixture's helpers, which parse Documents rows, Settings values and a
 * timeline's change log as JSON. MigrationRuleTests instead builds its own folder for each test
 * and alters the sample with extra SQL first, to check cases the shared sample does not cover.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Migrator.Tests
{
    /// <summary>
    /// Migrates the sample source under the default name once; each test reads one job's result.
    /// </summary>
    public class SampleMigration
    {
        /// <summary>
        /// xUnit builds this once for all of MigrationTests, so every test there sees the same
        /// finished run and must only read from the target.
        /// </summary>
        public SampleMigration()
        {
            DataFolder = TestFolder.Create();
            Sqlite.CreateSample(Path.Combine(DataFolder, "ManicTime.sdf"));
            (ExitCode, Output) = Program.RunWithOutput("serviceInstall", "--data-dir", DataFolder);
            Target = Path.Combine(DataFolder, "ManicTimeCore.db");
        }

        public string DataFolder { get; }
        public int ExitCode { get; }
        public string Output { get; }
        public string Target { get; }

        /// <summary>
        /// Rows come back in insertion order by rowid, so tests may index into the array; for
        /// example, the fourth ChangeLogDto is the Tags/4 log.
        /// </summary>
        public JObject[] Documents(string collection) =>
            Sqlite.Query(Target, "select Json from Documents where Collection = @p0 order by rowid", collection).Select(row => JObject.Parse((string)row[0])).ToArray();

        /// <summary>
        /// Each value is stored as JSON text and parsed here; a missing key leaves nothing to
        /// parse, which is why tests of absent settings call Sqlite.Scalar directly.
        /// </summary>
        public JToken Setting(string key) => JToken.Parse((string)Sqlite.Scalar(Target, "select Value from Settings where Key = @p0", key));

        /// <summary>
        /// Each timeline's change log has its own pair of tables named after its key, put in
        /// brackets because a key such as Tags/4 holds a '/'. The join gives each change its entity
        /// name, id and content parsed as JSON, in LocalSequence order.
        /// </summary>
        public JObject[] Changes(string changeLogKey) =>
            Sqlite.Query(Target, $"select c.EntityName, c.EntityId, cast(t.Content as text) from [Changes_{changeLogKey}] c join [Content_{changeLogKey}] t on t.Id = c.ContentId order by c.LocalSequence")
                .Select(row => new JObject { ["Entity"] = (string)row[0], ["EntityId"] = (long)row[1], ["Values"] = JObject.Parse((string)row[2]) })
                .ToArray();
    }

    public class MigrationTests : IClassFixture<SampleMigration>
    {
        private readonly SampleMigration migration;

        public MigrationTests(SampleMigration migration)
        {
            this.migration = migration;
        }

        [Fact]
        public void TheDefaultSourceIsCopiedMigratedAndRemovedWithEachStagePrinted()
        {
            Assert.Equal(0, migration.ExitCode);
            // Removing empty entries drops the blank piece after the final newline.
            var lines = migration.Output.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.All(lines, line => Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d - (INFO|PROGRESS|ERROR): ", line));
            // 22 characters are the 19-character timestamp plus " - ", leaving the level and the
            // message.
            var messages = lines.Select(line => line.Substring(22)).ToArray();
            Assert.Equal("INFO: Migration started.", messages.First());
            // The last three lines fix the order at the end: the migration ends, then the default
            // source is deleted, then the run finishes.
            Assert.Equal(new[] { "INFO: Migration ended.", "INFO: Source database removed.", "INFO: Migration finished." }, messages.Skip(messages.Length - 3));
            // The numbers fit 5 + 95 * k / 6 truncated, for k from 1 to 6: 20.8 gives 20, 36.7
            // gives 36, 52.5 gives 52 and 84.2 gives 84.
            var progress = messages.Where(m => m.StartsWith("PROGRESS: ")).Select(m => int.Parse(m.Substring(10))).ToArray();
            // The copy's share, then the timelines' share in six steps, each whole percent printed once.
            Assert.Equal(new[] { 5, 20, 36, 52, 68, 84, 100 }, progress);

            Assert.False(File.Exists(Path.Combine(migration.DataFolder, "ManicTime.sdf")));
            Assert.True(File.Exists(migration.Target));
            // The copy taken before migrating stays in Temp as a single .tmp file named after the
            // source.
            Assert.Single(Directory.GetFiles(Path.Combine(migration.DataFolder, "Temp"), "ManicTime.sdf.*.tmp"));
            // Ordinal ordering keeps the expected order independent of culture.
            Assert.Equal(new[] { "Logs", "ManicTimeCore.db", "Temp" }, Directory.GetFileSystemEntries(migration.DataFolder).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));
        }

        [Fact]
        public void EachTimelineBecomesAChangeLogWithOneChangePerFolderGroupGroupListAndActivity()
        {
            var timelines = migration.Documents("ViewTimeline");
            // Timelines keep the order of the source, and the change logs follow the same order,
            // one per timeline.
            Assert.Equal(new[] { "ComputerUsage", "Applications", "Documents", "Tags/4", "work-calendar", "team-key" }, timelines.Select(t => (string)t["TimelineKey"]));
            Assert.Equal(timelines.Select(t => (string)t["TimelineKey"]), migration.Documents("ChangeLogDto").Select(l => (string)l["Key"]));
            Assert.Equal("Standup", (string)timelines[4]["Properties"]["CalendarEvent"]);
            Assert.Equal("team.example.test:team-key", (string)timelines[5]["SourceAddress"]);

            var tags = migration.Changes("Tags/4");
            // The Tags/4 log starts with its folder and two groups, then pairs each group list
            // with an activity.
            Assert.Equal(new[] { "Folder", "Group", "Group", "GroupList", "Activity", "GroupList", "Activity", "GroupList", "Activity" }, tags.Select(c => (string)c["Entity"]));
            // The first group list, change 3, names groups 2 and 3, the two groups written before
            // it.
            Assert.Equal(new[] { 2, 3 }, tags[3]["Values"]["GroupIds"].Values<int>());
            // A group list that shows no group is migrated with none.
            Assert.Empty(tags[7]["Values"]["GroupIds"]);
            // Change 1 is the first group, which points at folder 1, the log's first entity.
            Assert.Equal(1, (int)tags[1]["Values"]["FolderId"]);
            Assert.Equal("Planning", (string)tags[4]["Values"]["Name"]);
            // The activity refers to group list 4, the change just before it.
            Assert.Equal(4, (int)tags[4]["Values"]["GroupListId"]);

            // A document activity's related application activity is given by its target id.
            var applications = migration.Changes("Applications");
            var search = applications.Single(c => (string)c["Values"]["Name"] == "Search - chrome");
            var page = migration.Changes("Documents").Single(c => (string)c["Values"]["Name"] == "Example page");
            Assert.Equal((int)search["EntityId"], (int)page["Values"]["RelatedActivityId"]);
            Assert.Equal("notepad.exe", (string)applications.Last()["Values"]["Name"]);

            // The single GroupList key row ties the group ids 2,3 in Tags/4 to id 4 in both id
            // columns.
            Assert.Equal(new object[] { "Tags/4", "GroupList", "2,3", 4L, 4L }, Sqlite.Query(migration.Target, "select * from EntityKeys where EntityName = 'GroupList'")[0]);
            // Tags/4 has nine changes, so its entity id sequence stands at 9.
            Assert.Equal(9L, Sqlite.Scalar(migration.Target, "select Value from TimelineDbSequence where Id = 'Tags/4.EntityId'"));
            var tagsLog = migration.Documents("ChangeLogDto")[3];
            // The log spans sequences 1 to 9, and its version equals the last sequence.
            Assert.Equal(new[] { 1, 9, 9 }, new[] { (int)tagsLog["FirstSequence"], (int)tagsLog["LastSequence"], (int)tagsLog["Version"] });
        }

        [Fact]
        public void UserSettingsAreSaved()
        {
            // #20465 holds the tag shortcuts and #20365 the pinned tags, as the rule test that
            // alters those two source rows shows.
            Assert.Equal(new[] { "a", "m" }, migration.Setting("#20465").Select(s => (string)s["Key"]));
            Assert.Equal("pinned", (string)migration.Setting("#20365")[0]["Notes"]);
            // The sample's LastTimerDurations setting holds no number, so no ActiveTag is written.
            Assert.Null(Sqlite.Scalar(migration.Target, "select Value from Settings where Key = 'ActiveTag'"));
            var activeServer = migration.Setting("ActiveServer");
            Assert.Equal("Team server", (string)activeServer["Name"]);
            // The authentication token must not be written as the plain source value.
            Assert.NotEqual("token-1", (string)activeServer["AuthenticationToken"]);
            Assert.Equal(new[] { "Old server" }, migration.Setting("AllOtherServers").Select(s => (string)s["Name"]));
            Assert.Equal(1, (int)migration.Setting("LastViewedTagSource"));
        }

        [Fact]
        public void StatisticsGroupsAreSavedWithTheirStatistics()
        {
            var groups = migration.Documents("StatisticsGroups");
            // Groups keep their order and carry their statistics inline.
            Assert.Equal(new[] { "Work", "Personal" }, groups.Select(g => (string)g["Name"]));
            Assert.Equal(new[] { "Productive time", "Meetings" }, groups[0]["Statistics"].Select(s => (string)s["Name"]));
        }

        [Fact]
        public void ActiveTagStateIsSaved()
        {
            // Each of these collections holds exactly one document.
            Assert.Equal("Stopwatch", (string)migration.Documents("LastActiveTagController").Single()["ControllerName"]);
            Assert.Equal("weekly", (string)migration.Documents("LastStopwatchTag").Single()["Notes"]);
            Assert.Equal("00:25:00", (string)migration.Documents("LastTimerDurations").Single()["DurationList"][0]["Value"]);
            var pomodoro = migration.Documents("LastPomodoroTag").Single();
            Assert.Equal(new[] { "Project A", "Break" }, new[] { (string)pomodoro["WorkTag"]["Tags"][0], (string)pomodoro["BreakTag"]["Tags"][0] });
            Assert.Equal("tea", (string)pomodoro["BreakTag"]["Notes"]);
        }

        [Fact]
        public void TimesheetsAreSavedWithTheirPathsMapped()
        {
            var timesheet = migration.Documents("Timesheets").Single();
            // Tag entries in ExcludedTags must come out pointing at the Tags/4 timeline key.
            Assert.Equal("rule:Tags/4-Lunch; tag:Tags/4; rule:5", (string)timesheet["ExcludedTags"]);
            Assert.Equal("Project A; Meeting", (string)timesheet["Tags"]);
            Assert.Equal(13, (int)timesheet["StateDateRangeType"]);
            Assert.False((bool)timesheet["DoNotAffectTimeTrackingCoverage"]);
        }

        [Fact]
        public void TagSourcesOfMigratedTimelinesAreSavedWithTheirCaches()
        {
            var instances = migration.Documents("TagSourceInstanceDocument");
            // The server tag source of another planner and the one without a timeline are left out.
            Assert.Equal(new[] { "Issue tracker", "Invoices", "Team tags" }, instances.Select(i => (string)i["Name"]));
            // The FreshBooks entry whose document is null is left out.
            Assert.Equal("2024-03-05/42", (string)instances[1]["Settings"]["Documents"].Single()["Index"]);
            // ServerAddress must be an empty string, not null or absent.
            Assert.Equal("", (string)instances[2]["Settings"]["ServerAddress"]);

            var caches = migration.Documents("TagCombinationLists");
            // Both tag combination caches are kept, in id order.
            Assert.Equal(new[] { 1, 2 }, caches.Select(c => (int)c["Id"]));
            Assert.Equal(3, (int)caches[0]["TagCombinations"][0]["TagCount"]);
            Assert.Equal(new[] { "report", "meeting" }, migration.Documents("RecentSearches").Single()["Searches"].Values<string>());
            Assert.Equal("Ann", (string)migration.Documents("QuickBooksExportSettings").Single()["EmployeeName"]);
        }
    }

    /// <summary>
    /// Each test builds and migrates its own altered copy of the sample, so it may change the
    /// source freely.
    /// </summary>
    public class MigrationRuleTests
    {
        [Fact]
        public void ASourceWithEmptyTablesMigratesAndWritesNoneOfTheirValues()
        {
            var dataFolder = TestFolder.Create();
            var source = Sqlite.CreateSample(Path.Combine(dataFolder, "ManicTime.sdf"));
            // sqlite_master lists every table, so each one is emptied while its schema stays.
            foreach (var table in Sqlite.Query(source, "select name from sqlite_master where type = 'table'"))
                Sqlite.Execute(source, $"delete from [{table[0]}]");

            Assert.Equal(0, Program.Run("serviceInstall", "--data-dir", dataFolder));

            var target = Path.Combine(dataFolder, "ManicTimeCore.db");
            // With every table empty, TextPair is still the one collection written.
            Assert.Equal(new object[] { "TextPair" }, Sqlite.Query(target, "select distinct Collection from Documents").Select(row => row[0]));
            Assert.Equal(0L, Sqlite.Scalar(target, "select count(*) from Settings"));
        }

        [Fact]
        public void ASourceWhoseServersAreAllInactiveMigratesWithNoActiveServer()
        {
            var dataFolder = TestFolder.Create();
            // With no server left Active, no ActiveServer setting is written, and both servers
            // land in AllOtherServers in the order shown.
            Sqlite.CreateSample(Path.Combine(dataFolder, "ManicTime.sdf"), "UPDATE [Servers] SET ServerStatus = 'Inactive';");

            Assert.Equal(0, Program.Run("serviceInstall", "--data-dir", dataFolder));

            var target = Path.Combine(dataFolder, "ManicTimeCore.db");
            Assert.Null(Sqlite.Scalar(target, "select Value from Settings where Key = 'ActiveServer'"));
            var otherServers = JArray.Parse((string)Sqlite.Scalar(target, "select Value from Settings where Key = 'AllOtherServers'"));
            Assert.Equal(new[] { "Team server", "Old server" }, otherServers.Select(s => (string)s["Name"]));
        }

        [Fact]
        public void PinnedTagsAreWrittenEvenWhenEmptyAndTagShortcutsOnlyWhenPresent()
        {
            var dataFolder = TestFolder.Create();
            // Pinned tags become an empty list and the TagShortcuts row is deleted.
            Sqlite.CreateSample(Path.Combine(dataFolder, "ManicTime.sdf"),
                "UPDATE ExtraData SET Value = '{\"PinnedTags\":[]}' WHERE [Key] = 'PinnedTags'; DELETE FROM [Settings] WHERE SettingName = 'TagShortcuts';");

            Assert.Equal(0, Program.Run("serviceInstall", "--data-dir", dataFolder));

            var target = Path.Combine(dataFolder, "ManicTimeCore.db");
            // An empty pinned list is still written, as [].
            Assert.Equal("[]", Sqlite.Scalar(target, "select Value from Settings where Key = '#20365'"));
            // With no shortcut row in the source, no #20465 setting is written.
            Assert.Null(Sqlite.Scalar(target, "select Value from Settings where Key = '#20465'"));
        }
    }
}
