/*
 * Text data of a Google Calendar entry: the calendar id, the event text and its attendees.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.GoogleCalendar
{
    public class GoogleCalendarTextData
    {
        public string CalendarId { get; set; }
        public string CalendarEvent { get; set; }
        public string[] Attendees { get; set; }
    }
}
