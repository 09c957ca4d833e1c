/*
 * Checks that starting with no arguments or with an unknown command exits with 1 and leaves only
 * Logs. It also turns off parallel tests for the whole assembly, because runs swap Console.Out and
 * share the MigrationResult flag.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Migrator.Tests
{
    public class StartTests
    {
        [Fact]
        public void NoArgumentsOrAnUnknownCommandExitWithOneAndMigrateNothing()
        {
            var dataFolder = TestFolder.Create();

            Assert.Equal(1, Run());
            Assert.Equal(1, Run("migrate", "--data-dir", dataFolder));

            Assert.Contains("Running ManicTime Client Migration. Version: migrate", File.ReadAllText(Path.Combine(dataFolder, "Logs", "Migrator.log")));
            Assert.Equal(new[] { "Logs" }, Array.ConvertAll(Directory.GetFileSystemEntries(dataFolder), Path.GetFileName));
        }

        private static int Run(params string[] args) => Program.Run(args);
    }
}
