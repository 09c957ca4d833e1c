/*
 * Writes the migrated last-active-tag state (controller, timer durations, stopwatch tag and
 * pomodoro tag) into the target document store through one shared DocumentDatabase. The
 * constructor registers a document configuration for each of these four types, so every Update
 * method can rely on its type already being configured. Each Update method passes its argument to
 * CreateAsync and awaits the result without returning it.
 */
using Autofac;
using ManicTime.Client.Win.Migrator.Infrastructure;
using Shared.Storage.DocumentDb;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class LastActiveTagDatabase
    {
        private readonly DocumentDatabase _documentDatabase;

        public LastActiveTagDatabase(DocumentDatabase documentDatabase)
        {
            _documentDatabase = documentDatabase;

            // Registration happens in the constructor so that it completes before any write on
            // this instance.
            _documentDatabase.Configure(DocumentConfiguration.Create<LastActiveTagController>());
            _documentDatabase.Configure(DocumentConfiguration.Create<LastTimerDurations>());

            _documentDatabase.Configure(DocumentConfiguration.Create<LastStopwatchTag>());
            _documentDatabase.Configure(DocumentConfiguration.Create<LastPomodoroTag>());
        }

        public async Task UpdateLastActiveTagControllerAsync(LastActiveTagController lastActiveTagController, CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) lets the continuation run without resuming on the caller's
            // synchronization context; the later Update methods repeat this pattern.
            ConfiguredTaskAwaitable<LastActiveTagController> configuredTaskAwaitable = _documentDatabase.CreateAsync(lastActiveTagController, cancellationToken).ConfigureAwait(false);
            await configuredTaskAwaitable;
        }

        public async Task UpdateLastStopwatchTagAsync(LastStopwatchTag lastStopwatchTag, CancellationToken cancellationToken)
        {
            ConfiguredTaskAwaitable<LastStopwatchTag> configuredTaskAwaitable = _documentDatabase.CreateAsync(lastStopwatchTag, cancellationToken).ConfigureAwait(false);
            await configuredTaskAwaitable;
        }

        public async Task UpdateLastPomodoroTagAsync(LastPomodoroTag lastPomodoroTag, CancellationToken cancellationToken)
        {
            ConfiguredTaskAwaitable<LastPomodoroTag> configuredTaskAwaitable = _documentDatabase.CreateAsync(lastPomodoroTag, cancellationToken).ConfigureAwait(false);
            await configuredTaskAwaitable;
        }

        public async Task UpdateLastTimerDurationsAsync(LastTimerDurations lastTimerDurations, CancellationToken cancellationToken)
        {
            ConfiguredTaskAwaitable<LastTimerDurations> configuredTaskAwaitable = _documentDatabase.CreateAsync(lastTimerDurations, cancellationToken).ConfigureAwait(false);
            await configuredTaskAwaitable;
        }
    }
}
