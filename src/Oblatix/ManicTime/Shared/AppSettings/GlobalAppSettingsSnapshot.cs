/*
 * Read-only view over one DynamicSettings instance. Since DynamicSettings copies itself on every
 * Set or Add, later saves never change what a snapshot returns.
 */
using System;

namespace Oblatix.ManicTime.Shared.AppSettings
{
    public class GlobalAppSettingsSnapshot : IGlobalAppSettingsSnapshot
    {
        private readonly DynamicSettings settings;

        public GlobalAppSettingsSnapshot(DynamicSettings settings)
        {
            this.settings = settings;
        }

        public object GetValue(string key) => settings.Get(key);

        /// <summary>
        /// A missing value gives the default of T; any other value is converted to T.
        /// </summary>
        public T Get<T>(string key)
        {
            var value = settings.Get(key);
            if (value == null)
                return default(T);
            // A value that already is T is returned as it is. Otherwise Convert.ChangeType
            // converts it, so a stored long 5 read as int gives 5, while a string "abc" read as
            // int throws FormatException.
            return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T));
        }

        public string GetLocalDataFolder() => Get<string>(ManicTimeConstants.LocalDataFolderPropertyName);

        public string GetTempDataFolder() => Get<string>(ManicTimeConstants.TempDataFolderPropertyName);
    }
}
