/*
 * Defines the fixed set of switches the migrator accepts as shared instances: five take a value,
 * and --profiler is a bare flag.
 */
namespace ManicTime.Client.Win.Migrator.CommandLineParsing
{
    public static class CommandLineParameters
    {
        public static readonly CommandLineParameter DataDir = new CommandLineParameter("--data-dir", true);
        public static readonly CommandLineParameter LogsDir = new CommandLineParameter("--logs-dir", true);
        public static readonly CommandLineParameter TempDir = new CommandLineParameter("--temp-dir", true);
        public static readonly CommandLineParameter Profiler = new CommandLineParameter("--profiler", false);
        public static readonly CommandLineParameter Password = new CommandLineParameter("--password", true);
        public static readonly CommandLineParameter SourceDatabaseFile = new CommandLineParameter("--source-database-file", true);

        /// <summary>
        /// A switch defined above but left out of this array is not matched by a parse that is
        /// given only this array.
        /// </summary>
        public static readonly CommandLineParameter[] All =
        {
            DataDir,
            LogsDir,
            TempDir,
            Profiler,
            Password,
            SourceDatabaseFile
        };
    }
}
