/*
 * Maps an Outlook calendar timeline's JSON text data to Appointment and Attendees properties and
 * always returns true.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.OutlookCalendar;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.OutlookCalendar
{
    public static class OutlookCalendarHelper
    {
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
        {
            var outlookCalendarTextData = Newtonsoft.Json.JsonConvert.DeserializeObject<OutlookCalendarTextData>(textData);
            // Attendees is the same key the Google calendar helper writes, so both calendar kinds
            // expose attendees under one name.
            properties = new Dictionary<string, object>
            {
                { "Appointment", outlookCalendarTextData.Appointment },
                { "Attendees", outlookCalendarTextData.Attendees }
            };
            return true;
        }
    }
}
