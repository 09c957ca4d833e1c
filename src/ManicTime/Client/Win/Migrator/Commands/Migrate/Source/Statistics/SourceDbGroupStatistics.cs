namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    /// <summary>
    /// Statistics definition; Operator is kept as raw text and is not checked here.
    /// </summary>
    public class SourceDbGroupStatistics
    {
        #region SourceDbGroupStatistics

        private int _groupStatisticsId;
        private string _operator;

        public int GroupStatisticsId
        {
            get => _groupStatisticsId;
            set => _groupStatisticsId = value;
        }

        public string Operator
        {
            get => _operator;
            set => _operator = value;
        }

        #endregion
    }
}
