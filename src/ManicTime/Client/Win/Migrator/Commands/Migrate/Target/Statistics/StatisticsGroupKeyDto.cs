/*
 * Pairs one key that a statistics entry groups by with an integer report group type; both are
 * fixed at construction.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    public class StatisticsGroupKeyDto
    {
        private readonly string key;
        private readonly int reportGroupType;

        public string Key => this.key;

        public int ReportGroupType => this.reportGroupType;

        public StatisticsGroupKeyDto(string key, int reportGroupType)
        {
            this.key = key;
            this.reportGroupType = reportGroupType;
        }
    }
}
