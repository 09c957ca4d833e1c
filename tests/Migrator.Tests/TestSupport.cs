/*
 * Helpers shared by the tests for starting the migrator and handling SQLite files. Program calls
 * the migrator's own entry point with Console.Out captured in a StringWriter and restored
 * afterwards. TestFolder gives each test a new, empty folder under the temp path. Sqlite creates
 * sample sources from the script and reads targets back as rows of values. Because Program swaps
 * the process-wide Console.Out, runs must not overlap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ManicTime.Client.Win.Migrator;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using Mono.Data.Sqlite;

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
                // The entry point of the assembly holding ApplicationController is the Main the
                // exe starts, and the int it returns is the exit code; an exception it throws
                // reaches the caller wrapped in TargetInvocationException.
                var exitCode = (int)typeof(ApplicationController).Assembly.EntryPoint.Invoke(null, new object[] { args });
                // The output is read before finally restores the console, so it holds only this
                // run's lines.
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
            // A GUID in N form, 32 hex digits with no dashes, gives each test its own folder.
            var path = Path.Combine(Path.GetTempPath(), "migrator-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// SQLite files for the tests: sources made from stubs/sample-source.sql, targets read back.
    /// </summary>
    internal static class Sqlite
    {
        public static string SampleScript
        {
            get
            {
                // Walks up from the test binaries' folder until one of them holds the sample
                // script.
                var folder = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(folder, "stubs", "sample-source.sql")))
                    folder = Path.GetDirectoryName(folder);
                return File.ReadAllText(Path.Combine(folder, "stubs", "sample-source.sql"));
            }
        }

        /// <summary>
        /// The sample source, with the extra statements run after it.
        /// </summary>
        public static string CreateSample(string path, string extraSql = null)
        {
            // Both parts go into one command on the same file, so the extra statements run after
            // the script has built the sample.
            Execute(path, SampleScript + (extraSql ?? string.Empty));
            return path;
        }

        public static void Execute(string path, string sql)
        {
            // Without FailIfMissing, opening creates the file when it is absent, and CreateSample
            // relies on this.
            using (var connection = new SqliteConnection($"Data Source={path};Version=3"))
            {
                connection.Open();
                using (var command = new SqliteCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The values are passed as the parameters @p0, @p1, ... in their order.
        /// </summary>
        public static List<object[]> Query(string path, string sql, params object[] values)
        {
            var rows = new List<object[]>();
            // FailIfMissing makes reading a target that does not exist throw, instead of creating
            // an empty file.
            using (var connection = new SqliteConnection($"Data Source={path};Version=3;FailIfMissing=True"))
            {
                connection.Open();
                using (var command = new SqliteCommand(sql, connection))
                {
                    for (var i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // GetValues fills the row with each column's value, such as long for
                            // integers and string for text, which the tests then cast.
                            var row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            rows.Add(row);
                        }
                    }
                }
            }

            return rows;
        }

        public static object Scalar(string path, string sql, params object[] values)
        {
            var rows = Query(path, sql, values);
            // Returns null only when there is no row; a row whose first value is NULL gives DBNull
            // instead.
            return rows.Count == 0 ? null : rows[0][0];
        }
    }
}
