using System;
using System.IO;
using ManicTime.Client.Win.Migrator;
using ManicTime.Client.Win.Migrator.Commands.Migrate;

namespace Migrator.Tests
{
    /// <summary>
    /// Runs the migrator through its own entry point, as its exe is started.
    /// </summary>
    internal static class Program
    {
        public static int Run(params string[] args) => RunWithOutput(args).ExitCode;

        public static (int ExitCode, string Output) RunWithOutput(params string[] args)
        {
            // The flag lives for a whole process; each run here starts as a new process would.
            MigrationResult.Completed = false;
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                var exitCode = (int)typeof(ApplicationController).Assembly.EntryPoint.Invoke(null, new object[] { args });
                return (exitCode, output.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }

    internal static class TestFolder
    {
        public static string Create()
        {
            var path = Path.Combine(Path.GetTempPath(), "migrator-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
