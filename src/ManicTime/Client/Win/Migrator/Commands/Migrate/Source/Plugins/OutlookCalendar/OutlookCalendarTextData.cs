/*
 * Text data of an Outlook calendar entry: the appointment and its attendees.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.OutlookCalendar
{
    public class OutlookCalendarTextData
    {
        public string Appointment { get; set; }
        public string[] Attendees { get; set; }
    }
}
