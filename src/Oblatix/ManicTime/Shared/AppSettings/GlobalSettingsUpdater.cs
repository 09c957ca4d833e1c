using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Oblatix.ManicTime.Shared.AppSettings
{
    /// <summary>
    /// Collects setting changes; SaveAsync hands them on into the running settings. Changes not
    /// saved before Dispose are dropped.
    /// </summary>
    public sealed class GlobalSettingsUpdater : IDisposable
    {
        private readonly GlobalAppSettings appSettings;
        private readonly Dictionary<string, object> changes = new Dictionary<string, object>();

        internal GlobalSettingsUpdater(GlobalAppSettings appSettings)
        {
            this.appSettings = appSettings;
        }

        public void Set(string key, object value)
        {
            changes[key] = value;
        }

        public async Task SaveAsync(CancellationToken cancellationToken)
        {
            await appSettings.SaveAsync(changes, cancellationToken).ConfigureAwait(false);
            changes.Clear();
        }

        public void Dispose()
        {
            changes.Clear();
        }
    }
}
