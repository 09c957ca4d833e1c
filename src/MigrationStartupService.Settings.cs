/*
 * Copies settings-type data from the source database into the new stores during migration.
 * MigrateSettingsAsync runs five steps one after another, each awaited before the next starts, so
 * an exception or cancellation in one step stops the steps after it. Each step reads through
 * sourceDatabaseReader and writes through a target store field of the partial class, inside a
 * performance-logging scope. The cancellation token is passed to every read and write.
 */
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.StartupServices;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using Shared.Storage.Timesheets;

internal partial class MigrationStartupService : IStartupService
{
    /// <summary>
    /// Only the folder-settings and timesheet steps receive migrationInfo; the other steps take
    /// just the token.
    /// </summary>
    private async Task MigrateSettingsAsync(MigrationInfo migrationInfo,
                                            CancellationToken cancellationToken)
    {
        await MigrateFoldersSettingsAsync(migrationInfo, cancellationToken).ConfigureAwait(false);
        await MigrateStatisticsAsync(cancellationToken).ConfigureAwait(false);
        await MigrateActiveTagsAsync(cancellationToken).ConfigureAwait(false);
        await MigrateTimesheetsAsync(migrationInfo, cancellationToken).ConfigureAwait(false);
        await MigrateAnalysisUserSettingsAsync(cancellationToken).ConfigureAwait(false);
    }

    private async Task MigrateStatisticsAsync(CancellationToken cancellationToken)
    {
        using (Log.StartPerformance("Statistics"))
        {
            Log.Log("Getting Source Statistics");
            // All groups are read synchronously into an array before any save starts; an empty
            // array saves nothing.
            StatisticsGroupDto[] statisticsGroups =
                sourceDatabaseReader.GetStatisticsGroups(cancellationToken);
            foreach (var statisticsGroup in statisticsGroups)
            {
                // Saves are awaited one at a time, so groups are written in the order the reader
                // returned them.
                await statisticsDatabase.SaveAsync(statisticsGroup, cancellationToken)
                                        .ConfigureAwait(false);
            }
        }
    }

    private async Task MigrateTimesheetsAsync(MigrationInfo migrationInfo,
                                              CancellationToken cancellationToken)
    {
        using (Log.StartPerformance("Timesheets"))
        {
            Log.Log("Getting Source Timesheets");
            // ConvertTimesheets builds the target Timesheet objects from the source reader and
            // migrationInfo before any insert happens.
            Timesheet[] timesheets =
                TimesheetMigration.ConvertTimesheets(sourceDatabaseReader, migrationInfo, cancellationToken);
            foreach (var timesheet in timesheets)
            {
                // Each timesheet is inserted separately; if one insert throws, the loop ends and
                // the remaining timesheets are not inserted.
                await timesheetDatabase.InsertAsync(timesheet, cancellationToken)
                                       .ConfigureAwait(false);
            }
        }
    }

    private async Task MigrateActiveTagsAsync(CancellationToken cancellationToken)
    {
        using (Log.StartPerformance("Pause"))
        {
            Log.Log("Getting Source Settings");
            // Each of the four values is read and written on its own. A null from the reader means
            // there is nothing to carry over, so that update is skipped and the remaining values
            // are still processed.
            LastActiveTagController lastActiveTag = sourceDatabaseReader.GetLastActiveTag(cancellationToken);
            if (lastActiveTag != null)
            {
                await lastActiveTagDatabase.UpdateLastActiveTagControllerAsync(lastActiveTag, cancellationToken).ConfigureAwait(false);
            }

            LastStopwatchTag lastStopwatchTag = sourceDatabaseReader.GetLastStopwatchTag(cancellationToken);
            if (lastStopwatchTag != null)
            {
                await lastActiveTagDatabase.UpdateLastStopwatchTagAsync(lastStopwatchTag, cancellationToken).ConfigureAwait(false);
            }

            LastTimerDurations timerDurations = sourceDatabaseReader.GetLastTimerDurations(cancellationToken);
            if (timerDurations != null)
            {
                await lastActiveTagDatabase.UpdateLastTimerDurationsAsync(timerDurations, cancellationToken).ConfigureAwait(false);
            }

            LastPomodoroTag lastPomodoroTag = sourceDatabaseReader.GetLastPomodoroTag(cancellationToken);
            if (lastPomodoroTag != null)
            {
                await lastActiveTagDatabase.UpdateLastPomodoroTagAsync(lastPomodoroTag, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
