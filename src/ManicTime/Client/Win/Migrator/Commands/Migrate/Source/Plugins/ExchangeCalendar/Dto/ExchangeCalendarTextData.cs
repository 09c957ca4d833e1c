/*
 * Text data of an Exchange calendar entry; the event it wraps carries details, participants,
 * location and organizer, and may itself be null.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeCalendar.Dto
{
    public class ExchangeCalendarTextData
    {
        public ExchangeCalendarEvent Event { get; set; }
    }

    public class ExchangeCalendarEvent
    {
        public string Details { get; set; }
        public string[] Participants { get; set; }
        public string Location { get; set; }
        public string Organizer { get; set; }
    }
}
