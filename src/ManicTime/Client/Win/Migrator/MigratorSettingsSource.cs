/*
 * Holds dynamic settings in memory and accepts pushed updates by forwarding them to the base
 * class's Changed method.
 */
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.AppSettings;

namespace ManicTime.Client.Win.Migrator
{
    public class MigratorSettingsSource : MemorySettingsSource, IDynamicSettingsSourceUpdater
    {
        /// <inheritdoc />
        public MigratorSettingsSource(Oblatix.ManicTime.Shared.DynamicSettings settings) : base(settings) { }

        /// <inheritdoc />
        public Task UpdateAsync(Oblatix.ManicTime.Shared.DynamicSettings settings, CancellationToken cancellationToken)
        {
            Changed(settings);
            // No asynchronous work is done, so an already-completed task is returned.
            return Task.FromResult(true);
        }
    }
}
