using System;
using System.IO;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using Xunit;

namespace Migrator.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void AMissingSourceStopsWithTheErrorLineAndCreatesNoDatabase()
        {
            var dataFolder = TestFolder.Create();

            var (exitCode, output) = Program.RunWithOutput("serviceInstall", "--data-dir", dataFolder);

            Assert.Equal(1, exitCode);
            Assert.Contains($" - ERROR: Source database not found: '{Path.Combine(dataFolder, "ManicTime.sdf")}'.", output);
            Assert.DoesNotContain("PROGRESS", output);
            Assert.Equal(new[] { "Logs" }, Array.ConvertAll(Directory.GetFileSystemEntries(dataFolder), Path.GetFileName));
        }

        [Fact]
        public void ASourceGivenByNameIsMigratedAndKept()
        {
            var dataFolder = TestFolder.Create();
            Sqlite.CreateSample(Path.Combine(dataFolder, "other.sdf"));

            var (exitCode, output) = Program.RunWithOutput("serviceInstall", "--data-dir", dataFolder, "--source-database-file", "other.sdf");

            Assert.Equal(0, exitCode);
            Assert.DoesNotContain("Source database removed.", output);
            Assert.True(File.Exists(Path.Combine(dataFolder, "other.sdf")));
            Assert.Equal(6L, Sqlite.Scalar(Path.Combine(dataFolder, "ManicTimeCore.db"), "select count(*) from Documents where Collection = 'ViewTimeline'"));
        }

        [Fact]
        public void AWrongOrMissingPasswordStopsBeforeTheCopy()
        {
            var dataFolder = TestFolder.Create();
            Sqlite.CreateSample(Path.Combine(dataFolder, "ManicTime.sdf"), "CREATE TABLE __SqlCePassword (Password NVARCHAR); INSERT INTO __SqlCePassword VALUES ('secret');");

            Assert.Equal(1, Program.Run("serviceInstall", "--data-dir", dataFolder));
            var (exitCode, output) = Program.RunWithOutput("serviceInstall", "--data-dir", dataFolder, "--password", "wrong");

            Assert.Equal(1, exitCode);
            Assert.Contains(" - ERROR: The specified password does not match the database password.", output);
            Assert.False(Directory.Exists(Path.Combine(dataFolder, "Temp")));
            Assert.Equal(0, Program.Run("serviceInstall", "--data-dir", dataFolder, "--password", "secret"));
        }

        [Fact]
        public void ProgressAddsTheStepsByTheirSharesAndPrintsEachWholePercentOnce()
        {
            var progressReport = new ProgressReport();
            var copy = progressReport.GetReporter(200, 5);
            var migration = progressReport.GetReporter(4, 95);
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                copy(100);
                copy(100);
                copy(500);
                migration(2);
                migration(-1);
                progressReport.ReportCompleted();
            }
            finally
            {
                Console.SetOut(console);
            }

            var lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "PROGRESS: 2", "PROGRESS: 5", "PROGRESS: 52", "PROGRESS: 5", "PROGRESS: 100" }, Array.ConvertAll(lines, line => line.Substring(22)));
        }
    }
}
