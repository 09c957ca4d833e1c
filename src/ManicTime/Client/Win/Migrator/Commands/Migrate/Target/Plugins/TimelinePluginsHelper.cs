/*
 * Sends a source timeline to the plugin helper that matches its type name. Together they produce
 * the target key, source address, schema name and extra properties. Defaults come first from the
 * source timeline, and each case lets its helper overwrite only the out values it owns. Only the
 * server timeline case can return false.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.AutoTagTimeline;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeCalendar;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeConversationHistoryCalls;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.GoogleCalendar;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.Moves;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.OutlookCalendar;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ServerTimeline;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.SkypeCalls;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins
{
    public static class TimelinePluginsHelper
    {
        public static bool MigrateTargetValues(SourceTimeline sourceTimeline,
            string timelineKey,
            MigrationInfo migrationInfo,
            out string viewTimelineKey,
            out string sourceAddress,
            out string schemaName,
            out Dictionary<string, object> properties)
        {
            // Defaults are the caller's key, the source's generic type name as schema, its
            // address, and null properties. Any case that doesn't touch a value keeps these.
            viewTimelineKey = timelineKey;
            var sourceSchemaName = sourceTimeline.TypeName;
            schemaName = sourceTimeline.GenericTypeName;
            sourceAddress = sourceTimeline.SourceAddress;
            properties = null;

            // Dispatch uses TypeName, while the schema defaults to GenericTypeName. Only the Skype
            // case replaces the schema.
            switch (sourceSchemaName)
            {
                case "ServerTimeline":
                    // On false, viewTimelineKey can be null or the parsed key, and sourceAddress
                    // is the original address.
                    return ServerTimelineHelper.MigrateTargetValues(sourceTimeline, out viewTimelineKey, out sourceAddress, migrationInfo);
                case "SkypeCallsTimeline":
                    return SkypeCallsHelper.MigrateTargetValues(out schemaName);
                case "ExchangeConversationHistoryCallsTimeline":
                    return ExchangeConversationHistoryCallsHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);
                case "OutlookCalendarTimeline":
                    return OutlookCalendarHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);
                case "MovesTimeline":
                    return MovesHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);
                case "CalendarTimeline":
                    return GoogleCalendarHelper.MigrateTargetValues(sourceTimeline.TextData, out viewTimelineKey, out properties);
                case "ExchangeCalendarTimeline":
                    return ExchangeCalendarHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);
                case "AutoTagTimeline":
                    return AutoTagTimelineHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);
                // Unlisted type names keep all defaults, with properties null, and count as
                // success.
                default:
                    return true;
            }
        }
    }
}
