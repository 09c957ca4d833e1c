/*
 * Turns a Google calendar timeline's JSON text data into CalendarEvent and Attendees properties.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.GoogleCalendar;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.GoogleCalendar
{
    public static class GoogleCalendarHelper
    {
        public static bool MigrateTargetValues(string textData, out string viewTimelineKey, out Dictionary<string, object> properties)
        {
            var calendarTextData = Newtonsoft.Json.JsonConvert.DeserializeObject<GoogleCalendarTextData>(textData);
            properties = new Dictionary<string, object>
            {
                { "CalendarEvent", calendarTextData.CalendarEvent },
                { "Attendees", calendarTextData.Attendees }
            };
            // Unlike the other text-data helpers, this one also replaces the view timeline key
            // with the calendar id from the data, so the caller's key is discarded for this type.
            viewTimelineKey = calendarTextData.CalendarId;
            return true;
        }
    }
}
