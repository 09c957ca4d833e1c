/*
 * A summary statistic: first and last dates kept as ints, the last change id, and a row count that
 * may be missing.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    public class SourceDbTopStatistics
    {
        public string Key { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }
        public int FirstDate { get; set; }
        public int LastDate { get; set; }
        public string LastChangeId { get; set; }
        public int? Rows { get; set; }
    }
}
