/*
 * Converts an auto-tag timeline's JSON text data into a property dictionary. Four keys are always
 * written, and each optional flag is added only when the JSON supplied it.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.AutoTagTimeline
{
    public static class AutoTagTimelineHelper
    {
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
        {
            var autoTagTimelineTextData = JsonConvert.DeserializeObject<AutoTagTimelineTextData>(textData);
            // A missing RuleId becomes -1, so that key always has a value. Path, Reason and Rule
            // can be stored as null.
            properties = new Dictionary<string, object>
            {
                { "Path", autoTagTimelineTextData.Path },
                { "Reason", autoTagTimelineTextData.Reason },
                { "Rule", autoTagTimelineTextData.Rule },
                { "RuleId", autoTagTimelineTextData.RuleId ?? -1 }
            };

            // Absent flags are left out rather than stored as null or false, so a missing key
            // means the source had no value.
            if (autoTagTimelineTextData.IsAdvisoryRule.HasValue)
                properties["IsAdvisoryRule"] = autoTagTimelineTextData.IsAdvisoryRule;

            if (autoTagTimelineTextData.IsTagged.HasValue)
                properties["IsTagged"] = autoTagTimelineTextData.IsTagged;

            if (autoTagTimelineTextData.IsRuleApplied.HasValue)
                properties["IsRuleApplied"] = autoTagTimelineTextData.IsRuleApplied;

            if (autoTagTimelineTextData.IsIgnored.HasValue)
                properties["IsIgnored"] = autoTagTimelineTextData.IsIgnored;

            if (autoTagTimelineTextData.IsHandled.HasValue)
                properties["IsHandled"] = autoTagTimelineTextData.IsHandled;

            // Always reports success, and invalid JSON surfaces as an exception from JsonConvert
            // rather than as false.
            return true;
        }
    }
}
