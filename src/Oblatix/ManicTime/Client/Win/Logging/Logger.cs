/*
 * Static program log. Configure creates the logs folder and sets the file path and the profiling
 * flag that every member reads. Write appends timestamped lines under one lock. Console entries
 * and errors go both to the file and to MigratorConsoleWriter. Measure returns a scope that logs
 * Begin when created and End when disposed, and the instance members only forward to the static
 * ones.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using ManicTime.Client.Win.Migrator.Infrastructure.ConsoleWriting;

namespace Oblatix.ManicTime.Client.Win.Logging
{
    /// <summary>
    /// The program's log: lines in a file in the logs folder, timing scopes (with their durations
    /// when profiling), and console entries that are also printed.
    /// </summary>
    public class Logger
    {
        public const string LogFileName = "Migrator.log";

        /// <summary>
        /// One lock guards all appends, so lines from different threads are written whole and one
        /// after another.
        /// </summary>
        private static readonly object SyncRoot = new object();
        private static string logFilePath;
        private static bool writeDurations;

        public static void Configure(string logsFolder, bool profiler)
        {
            // CreateDirectory does nothing when the folder already exists. Calling Configure again
            // sends later lines to the new folder.
            Directory.CreateDirectory(logsFolder);
            logFilePath = Path.Combine(logsFolder, LogFileName);
            writeDurations = profiler;
        }

        /// <summary>
        /// Nothing is written before Configure names the logs folder.
        /// </summary>
        public static void Write(string message)
        {
            lock (SyncRoot)
            {
                if (logFilePath != null)
                    File.AppendAllText(logFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}{Environment.NewLine}");
            }
        }

        public static void Write(ConsoleEntry entry)
        {
            // An entry of type "Warning" with message "x" is logged as "WARNING: x".
            Write($"{entry.EntryType.ToUpper()}: {entry.Message}");
            MigratorConsoleWriter.Write(entry);
        }

        public static void Error(Exception exception)
        {
            // The file gets the full exception text with its stack trace, while the console gets
            // only the message.
            Write(exception.ToString());
            MigratorConsoleWriter.Write(new ConsoleEntry.Error(exception.Message));
        }

        public static IDisposable Measure(string name) => new Scope(name);

        /// <summary>
        /// When no name is given, the compiler fills in the name of the calling member.
        /// </summary>
        public static IDisposable CreateMethodScope([CallerMemberName] string name = null) => Measure(name);

        public IDisposable StartPerformance(string name) => Measure(name);

        public void Log(string message) => Write(message);

        private sealed class Scope : IDisposable
        {
            private readonly string name;
            private readonly Stopwatch stopwatch = Stopwatch.StartNew();
            private bool disposed;

            public Scope(string name)
            {
                this.name = name;
                Write($"Begin {name}");
            }

            public void Dispose()
            {
                // A second Dispose writes nothing, so each scope logs End at most once.
                if (disposed)
                    return;
                disposed = true;
                // The flag is read when the scope ends, giving for example "End Copy (120 ms)"
                // only when profiling is on.
                Write(writeDurations ? $"End {name} ({stopwatch.ElapsedMilliseconds} ms)" : $"End {name}");
            }
        }
    }
}
