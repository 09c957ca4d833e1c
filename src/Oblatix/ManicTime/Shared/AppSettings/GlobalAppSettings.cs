/*
 * Settings of the run, built on an in-memory source and an updater. A snapshot reads the source's
 * current DynamicSettings. A GlobalSettingsUpdater collects changes, which SaveAsync lays over the
 * current settings and hands to the IDynamicSettingsSourceUpdater.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Oblatix.ManicTime.Shared.AppSettings
{
    /// <summary>
    /// The settings of this run, held by the settings source; saving hands them on through its
    /// updater.
    /// </summary>
    public class GlobalAppSettings
    {
        private readonly MemorySettingsSource source;
        private readonly IDynamicSettingsSourceUpdater updater;

        public GlobalAppSettings(MemorySettingsSource source, IDynamicSettingsSourceUpdater updater)
        {
            this.source = source;
            this.updater = updater;
        }

        public IGlobalAppSettingsSnapshot GlobalSettingsSnapshot()
        {
            return new GlobalAppSettingsSnapshot(source.Settings);
        }

        public Task<GlobalSettingsUpdater> CreateGlobalSettingsUpdaterAsync(CancellationToken cancellationToken)
        {
            // Because the method is not async, a cancelled token throws at the call instead of
            // returning a cancelled task.
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(new GlobalSettingsUpdater(this));
        }

        internal async Task SaveAsync(IDictionary<string, object> changes, CancellationToken cancellationToken)
        {
            // Set returns a new instance, so the variable is reassigned for each change and
            // source.Settings itself is not altered here.
            var settings = source.Settings;
            foreach (var change in changes)
                settings = settings.Set(change.Key, change.Value);

            await updater.UpdateAsync(settings, cancellationToken).ConfigureAwait(false);
        }
    }
}
