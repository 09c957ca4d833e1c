/*
 * Runs the migrator against fresh data folders to check how its options and failures set the exit
 * code, the printed lines and the files left behind. Each test makes its own folder with
 * TestFolder.Create and, where it needs a source, writes one with Sqlite.CreateSample before
 * starting a run through Program. The cancellation test instead calls
 * ApplicationConfigurator.StartApp with its own token. It also swaps Console.Out for a writer that
 * cancels once a printed PROGRESS value passes the copy's share, so the run is cut inside the
 * per-timeline work rather than during the copy.
 */
using System;
using System.IO;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Infrastructure;
using Oblatix.ManicTime.Shared;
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
            // The expected path is the default source name joined to the data folder, since no
            // --source-database-file is given.
            Assert.Contains($" - ERROR: Source database not found: '{Path.Combine(dataFolder, "ManicTime.sdf")}'.", output);
            Assert.DoesNotContain("PROGRESS", output);
            // Only Logs may exist afterwards, so neither a target database nor a Temp folder was
            // made.
            Assert.Equal(new[] { "Logs" }, Array.ConvertAll(Directory.GetFileSystemEntries(dataFolder), Path.GetFileName));
        }

        [Fact]
        public void ASourceGivenByNameIsMigratedAndKept()
        {
            var dataFolder = TestFolder.Create();
            Sqlite.CreateSample(Path.Combine(dataFolder, "other.sdf"));

            // The name is given without a folder, and the sample was written inside the data
            // folder, where the run finds it.
            var (exitCode, output) = Program.RunWithOutput("serviceInstall", "--data-dir", dataFolder, "--source-database-file", "other.sdf");

            Assert.Equal(0, exitCode);
            // A source given by name is kept, unlike the default one, which the shared sample run
            // sees removed.
            Assert.DoesNotContain("Source database removed.", output);
            Assert.True(File.Exists(Path.Combine(dataFolder, "other.sdf")));
            Assert.Equal(6L, Sqlite.Scalar(Path.Combine(dataFolder, "ManicTimeCore.db"), "select count(*) from Documents where Collection = 'ViewTimeline'"));
        }

        [Fact]
        public void AWrongOrMissingPasswordStopsBeforeTheCopy()
        {
            var dataFolder = TestFolder.Create();
            // The extra table holds the password the run must be given; it contains a semicolon
            // and a quote, doubled here for SQL, so the value must pass through intact.
            Sqlite.CreateSample(Path.Combine(dataFolder, "ManicTime.sdf"), "CREATE TABLE __SqlCePassword (Password NVARCHAR); INSERT INTO __SqlCePassword VALUES ('p;w''d');");

            // A run with no --password fails as well.
            Assert.Equal(1, Program.Run("serviceInstall", "--data-dir", dataFolder));
            var (exitCode, output) = Program.RunWithOutput("serviceInstall", "--data-dir", dataFolder, "--password", "wrong");

            Assert.Equal(1, exitCode);
            Assert.Contains(" - ERROR: The specified password does not match the database password.", output);
            // No Temp folder means the password was checked before any copy of the source was
            // taken.
            Assert.False(Directory.Exists(Path.Combine(dataFolder, "Temp")));
            // The same folder then migrates with the right password, so the failed runs left
            // nothing that blocks a later run.
            Assert.Equal(0, Program.Run("serviceInstall", "--data-dir", dataFolder, "--password", "p;w'd"));
            Assert.True(File.Exists(Path.Combine(dataFolder, "ManicTimeCore.db")));
        }

        [Fact]
        public void CancellingDuringTheMigrationKeepsTheSourceAndMovesNoTarget()
        {
            var dataFolder = TestFolder.Create();
            var source = Sqlite.CreateSample(Path.Combine(dataFolder, "ManicTime.sdf"));
            var console = Console.Out;
            using (var cancellation = new CancellationTokenSource())
            {
                // Cancels when the first timeline's progress is printed, past the copy's share.
                Console.SetOut(new CancellingWriter(cancellation, ManicTimeConstants.DatabaseCopyProgressWeight));
                // Reset here as Program.RunWithOutput does, because StartApp is called directly
                // and skips that helper.
                MigrationResult.Completed = false;
                int exitCode;
                try
                {
                    // .Result blocks until the run ends, while the writer cancels the token from
                    // within that same run's output.
                    exitCode = ApplicationConfigurator.StartApp(new[] { "serviceInstall", "--data-dir", dataFolder }, cancellation.Token).Result;
                }
                finally
                {
                    Console.SetOut(console);
                }

                // Proves the cancel really fired, so the exit code of 1 comes from cancelling.
                Assert.True(cancellation.IsCancellationRequested);
                Assert.Equal(1, exitCode);
            }

            // When cancelled, the source must survive and no target may appear in the data folder.
            Assert.True(File.Exists(source));
            Assert.False(File.Exists(Path.Combine(dataFolder, "ManicTimeCore.db")));
        }

        /// <summary>
        /// Records output as a StringWriter does and cancels once a PROGRESS line's percent exceeds
        /// the given share; with a share of 5, as in the sample run's first progress line, the line
        /// with 5 leaves the run going and the next one, 20, cancels it.
        /// </summary>
        private sealed class CancellingWriter : StringWriter
        {
            private readonly CancellationTokenSource cancellation;
            private readonly double copyShare;

            public CancellingWriter(CancellationTokenSource cancellation, double copyShare)
            {
                this.cancellation = cancellation;
                this.copyShare = copyShare;
            }

            public override void WriteLine(string value)
            {
                base.WriteLine(value);
                // 10 is the length of "PROGRESS: ", so everything after it must be a bare integer
                // or int.Parse throws.
                var progress = value.IndexOf("PROGRESS: ", StringComparison.Ordinal);
                if (progress >= 0 && int.Parse(value.Substring(progress + 10)) > copyShare)
                    cancellation.Cancel();
            }
        }
    }
}
