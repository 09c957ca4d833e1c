namespace Oblatix.ManicTime.Shared
{
    /// <summary>
    /// Names of the global settings and the fixed values the migration shares with the storage.
    /// </summary>
    public static class ManicTimeConstants
    {
        public const string LocalDataFolderPropertyName = "LocalDataFolder";
        public const string TempDataFolderPropertyName = "TempDataFolder";
        public const string LogsFolderPropertyName = "LogsFolder";
        public const string ProfilerPropertyName = "Profiler";
        public const string DatabaseFileNamePropertyName = "DatabaseFileName";
        public const string DatabasePasswordPropertyName = "DatabasePassword";
        public const string DatabaseProviderPropertyName = "DatabaseProvider";
        public const string DatabaseConnectionPropertyName = "DatabaseConnection";
        public const string SqliteDatabaseProviderName = "Sqlite";

        public const string CopyDatabaseActivityName = "Copy source database";
        public const string TempFileExtension = ".tmp";

        /// <summary>
        /// Share of the progress taken by the copy; the migration itself takes the rest of 100.
        /// </summary>
        public const double DatabaseCopyProgressWeight = 5d;
    }
}
