using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Oblatix.ManicTime.Shared.AppSettings
{
    /// <summary>
    /// The settings of this run: those the source was built with, with the values saved earlier in
    /// the data folder laid under them.
    /// </summary>
    public class GlobalAppSettings
    {
        public const string SavedSettingsFileName = "GlobalSettings.json";

        private readonly MemorySettingsSource source;
        private readonly IDynamicSettingsSourceUpdater updater;

        public GlobalAppSettings(MemorySettingsSource source, IDynamicSettingsSourceUpdater updater)
        {
            this.source = source;
            this.updater = updater;
        }

        /// <summary>
        /// Loads the values saved in the data folder that the settings name; values already in
        /// the settings win over saved ones.
        /// </summary>
        public static DynamicSettings WithSavedValues(DynamicSettings settings)
        {
            foreach (var saved in ReadSaved(new GlobalAppSettingsSnapshot(settings).GetLocalDataFolder()))
            {
                if (settings.Get(saved.Key) == null)
                    settings = settings.Set(saved.Key, saved.Value);
            }

            return settings;
        }

        public IGlobalAppSettingsSnapshot GlobalSettingsSnapshot()
        {
            return new GlobalAppSettingsSnapshot(source.Settings);
        }

        public Task<GlobalSettingsUpdater> CreateGlobalSettingsUpdaterAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(new GlobalSettingsUpdater(this));
        }

        internal async Task SaveAsync(IDictionary<string, object> changes, CancellationToken cancellationToken)
        {
            var dataFolder = GlobalSettingsSnapshot().GetLocalDataFolder();
            var saved = ReadSaved(dataFolder);
            var settings = source.Settings;
            foreach (var change in changes)
            {
                saved[change.Key] = change.Value;
                settings = settings.Set(change.Key, change.Value);
            }

            File.WriteAllText(Path.Combine(dataFolder, SavedSettingsFileName), JsonConvert.SerializeObject(saved, Formatting.Indented));
            await updater.UpdateAsync(settings, cancellationToken).ConfigureAwait(false);
        }

        private static Dictionary<string, object> ReadSaved(string dataFolder)
        {
            var path = dataFolder == null ? null : Path.Combine(dataFolder, SavedSettingsFileName);
            return path != null && File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path))
                : new Dictionary<string, object>();
        }
    }
}
