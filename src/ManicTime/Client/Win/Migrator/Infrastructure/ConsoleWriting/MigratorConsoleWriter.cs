/*
 * Prints timestamped log lines with the entry type in upper case.
 */
using ManicTime.Client.Win.Migrator.Properties;
using System;

namespace ManicTime.Client.Win.Migrator.Infrastructure.ConsoleWriting
{
    public static class MigratorConsoleWriter
    {
        private static readonly object SyncRoot = new object();

        public static void Write(ConsoleEntry entry)
        {
            // The lock keeps writes from several threads from interleaving, so each entry comes
            // out as one whole line.
            lock (SyncRoot)
            {
                Console.WriteLine($"{entry.Time.ToString(Resources.ConsoleDateFormat)} - {entry.EntryType.ToUpper()}: {entry.Message}");
            }
        }
    }
}
