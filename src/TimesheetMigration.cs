/*
 * Converts each timesheet read from the source database into a target Timesheet. ConvertTimesheet
 * copies the view, filter, label and summary settings. FindPathTags turns excluded activity paths
 * into target tag strings, using the timeline mappings held in MigrationInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets;
using Shared.Storage.Timesheets;

internal static class TimesheetMigration
{
    public static Timesheet[] ConvertTimesheets(
        SourceDatabaseReader source,
        MigrationInfo migrationInfo,
        CancellationToken cancellationToken)
    {
        // ToArray forces reading and converting every timesheet here rather than on later
        // enumeration.
        return source.ReadTimeSheets(cancellationToken).Select(timesheet => ConvertTimesheet(timesheet, migrationInfo)).ToArray();
    }

    private static Timesheet ConvertTimesheet(SourceTimeSheet sourceTimeSheet, MigrationInfo migrationInfo)
    {
        var timesheet = new Timesheet();

        // New timesheet can have previously saved state date-range view.
        var stateView = sourceTimeSheet.StateDateRangeViewSave;
        // With no saved view, the type becomes -1 and start and end stay null; otherwise From and
        // To are stored as their ToString text.
        timesheet.SetStateDateRangeType(stateView == null ? -1 : (int)stateView.DateRangeType);
        timesheet.SetStateStart(stateView == null ? null : stateView.From.ToString());
        timesheet.SetStateEnd(stateView == null ? null : stateView.To.ToString());

        // Date range.
        timesheet.SetDateRangeType((int)sourceTimeSheet.DateRangeType);
        timesheet.SetIgnoreEmptyDays(sourceTimeSheet.Filter.IgnoreEmptyDays);
        timesheet.SetTagMatch(sourceTimeSheet.Filter.TagMatch);

        // Tags.
        timesheet.SetTags(string.Join("; ", sourceTimeSheet.Filter.TagIds));
        // Mapped paths are joined with "; " like the tag ids above; unmappable paths are left out,
        // and none mapped gives an empty string.
        timesheet.SetExcludedTags(string.Join("; ", FindPathTags(sourceTimeSheet.ExcludedActivities.Paths, migrationInfo)));

        // Labels.
        timesheet.SetActivitySummaryTemplate(sourceTimeSheet.Labels.ActivitySummaryTemplate);
        timesheet.SetFormatTemplate(sourceTimeSheet.Labels.FormatTemplate);
        timesheet.SetActivitySummaryStyle((int)sourceTimeSheet.Labels.ActivitySummaryStyle);
        timesheet.SetUseDefaultFormatTemplate(sourceTimeSheet.Labels.UseDefaultFormatTemplate);

        timesheet.SetTimeSummaryOptions(sourceTimeSheet.TimeSummaryOptions);
        // The flag is inverted: a source that affects coverage becomes do-not-affect false.
        timesheet.SetDoNotAffectTimeTrackingCoverage(!sourceTimeSheet.AffectsTimeTrackingCoverage);
        timesheet.SetTimeSummaryType(sourceTimeSheet.TimeSummaryType);
        timesheet.SetAvailability(sourceTimeSheet.Availability);
        timesheet.SetIsReadOnly(false);

        return timesheet;
    }

    private static IEnumerable<string> FindPathTags(string[] paths, MigrationInfo migrationInfo)
    {
        foreach (var path in paths)
        {
            // TryMapPathTag is tried first, and TryMapViewPath refills the same out variable only
            // if it fails; a path matching neither is skipped.
            if (TryMapPathTag(path, migrationInfo, out var mapped) || TryMapViewPath(path, migrationInfo, out mapped))
            {
                yield return mapped;
            }
        }
    }

    /// <summary>
    /// Handles "id;name" paths: for "3;Work", 3 needs a key in TimelineKeys, giving
    /// "rule:&lt;key&gt;-Work".
    /// </summary>
    private static bool TryMapPathTag(
        string path,
        MigrationInfo migrationInfo,
        out string mapped)
    {
        mapped = null;

        if (!path.Contains(';'))
        {
            return false;
        }

        var parts = path.Split(new[] { ';' });
        // "1;a;b" splits into three parts and is rejected.
        if (parts.Length != 2)
        {
            return false;
        }

        if (!int.TryParse(parts[0], out var timelineId))
        {
            return false;
        }

        if (!migrationInfo.TimelineKeys.TryGetValue(timelineId, out var timelineKey))
        {
            return false;
        }

        var timelineName = parts[1];

        // A case-sensitive match against any mapped target timeline's display name rejects the
        // path here.
        if (migrationInfo.SourceTimelineIdToTargetTimelineMap.Values.Any(t => string.Equals(t.DisplayName, timelineName)))
        {
            return false;
        }

        mapped = $"rule:{timelineKey}-{timelineName}";
        return true;
    }

    /// <summary>
    /// Handles a bare source timeline id such as "5", which must be a key of
    /// SourceTimelineIdToTargetTimelineMap.
    /// </summary>
    private static bool TryMapViewPath(
        string path,
        MigrationInfo migrationInfo,
        out string mapped)
    {
        mapped = null;

        if (!int.TryParse(path, out var timelineId))
        {
            return false;
        }

        if (!migrationInfo.SourceTimelineIdToTargetTimelineMap.ContainsKey(timelineId))
        {
            return false;
        }

        var timeline = migrationInfo.SourceTimelineIdToTargetTimelineMap[timelineId];

        // The prefix follows the target schema: tags use its key, category its display name,
        // anything else its TimelineId.
        switch (timeline.SchemaName)
        {
            case "tags":
                mapped = $"tag:{timeline.TimelineKey}";
                break;
            case "category":
                mapped = $"category:{timeline.DisplayName}";
                break;
            default:
                mapped = $"rule:{timeline.TimelineId}";
                break;
        }

        return true;
    }
}
