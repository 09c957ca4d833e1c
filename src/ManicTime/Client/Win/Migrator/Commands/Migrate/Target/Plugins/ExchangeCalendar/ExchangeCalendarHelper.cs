/*
 * Reads the event nested in an Exchange calendar timeline's JSON text data and copies four of its
 * fields into a property dictionary, always returning true.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeCalendar.Dto;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeCalendar
{
    public static class ExchangeCalendarHelper
    {
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
        {
            var exchangeCalendarTextData = JsonConvert.DeserializeObject<ExchangeCalendarTextData>(textData);
            var exchangeCalendarEvent = exchangeCalendarTextData.Event;
            // Participants are stored under the key Party, the same key the conversation-history
            // calls helper uses.
            properties = new Dictionary<string, object>
            {
                { "Details", exchangeCalendarEvent.Details },
                { "Party", exchangeCalendarEvent.Participants },
                { "Location", exchangeCalendarEvent.Location },
                { "Organizer", exchangeCalendarEvent.Organizer }
            };
            return true;
        }
    }
}
