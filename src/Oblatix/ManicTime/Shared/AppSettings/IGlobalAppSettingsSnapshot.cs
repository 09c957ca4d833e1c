namespace Oblatix.ManicTime.Shared.AppSettings
{
    /// <summary>
    /// The global settings as they were when the snapshot was taken.
    /// </summary>
    public interface IGlobalAppSettingsSnapshot
    {
        /// <summary>
        /// Returns null for a setting that holds no value.
        /// </summary>
        object GetValue(string key);

        T Get<T>(string key);

        string GetLocalDataFolder();

        string GetTempDataFolder();
    }
}
