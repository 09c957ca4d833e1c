/*
 * Holds one statistics group record: its own id, a GroupStatisticsId, and a group id and folder id
 * that may each be null, plus values other readers fill. All members are settable without checks,
 * so any combination can be stored, including both ids null.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    public class SourceDbGroupStatisticsGroup
    {
        #region SourceDbGroupStatisticsGroup

        private int _groupStatisticsGroupId;
        private int _groupStatisticsId;
        private int? _groupId;
        private int? _folderId;

        public int GroupStatisticsGroupId
        {
            get => _groupStatisticsGroupId;
            set => _groupStatisticsGroupId = value;
        }

        public int GroupStatisticsId
        {
            get => _groupStatisticsId;
            set => _groupStatisticsId = value;
        }

        public int? GroupId
        {
            get => _groupId;
            set => _groupId = value;
        }

        public int? FolderId
        {
            get => _folderId;
            set => _folderId = value;
        }

        #endregion

        #region Values other readers fill

        public string Name { get; set; }
        public string GroupName { get; set; }
        public long Duration { get; set; }
        public long SensitiveDuration { get; set; }
        public int T1 { get; set; }
        public int T2 { get; set; }
        public int? Rows { get; set; }
        public int? Days { get; set; }

        #endregion
    }
}
