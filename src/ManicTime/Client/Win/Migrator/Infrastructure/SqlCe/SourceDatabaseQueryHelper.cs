using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Infrastructure.SqlCe
{
    public static class SourceDatabaseQueryHelper
    {
        /// <summary>
        /// The most values a user setting read returns.
        /// </summary>
        public const int MaxUserSettingValues = 1000;

        /// <summary>
        /// Selects the stored values of one user setting, one row per value.
        /// </summary>
        public static SqlCeQuery GetSelectTopNUserSettingValuesCommand(string settingPath)
        {
            return new SqlCeQuery(
                $"SELECT TOP {MaxUserSettingValues} [StoredValue] FROM [Settings] WHERE [SettingName] = @settingPath",
                new KeyValuePair<string, object>("settingPath", settingPath));
        }
    }
}
