/*
 * Holds one project's time entry ids for one day, keyed by an Index of the form date/projectId.
 * CreateIndex builds that key, and GetDate and GetProjectId split it back apart.
 */
using System;
using System.Globalization;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
    public class FreshBooksDailyTimeEntryPerProjectDocument
    {
        public string[] PluginOwnedTimeEntryIds { get; set; }
        public string Index { get; set; }

        public DateTime GetDate()
        {
            return DateTime.Parse(Index.Split('/')[0]);
        }

        public int GetProjectId()
        {
            // Throws if Index has no slash or the part after the slash is not an integer.
            return int.Parse(Index.Split('/')[1]);
        }

        public static string CreateIndex(string projectId, DateTime date)
        {
            return $"{date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}/{projectId}";
        }

        public static FreshBooksDailyTimeEntryPerProjectDocument CreateNew(string projectId, DateTime date)
        {
            return new FreshBooksDailyTimeEntryPerProjectDocument()
            {
                PluginOwnedTimeEntryIds = new string[0],
                Index = CreateIndex(projectId, date),
            };
        }
    }
}
