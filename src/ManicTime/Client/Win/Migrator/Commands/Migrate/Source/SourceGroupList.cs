/*
 * Holds one group list in one of two shapes. One constructor stores the deletion flag, colour and
 * group ids. The other stores the name, timer flag, list type and summary granularity. Each leaves
 * the other's values at their defaults. The two enums give the list type and the granularity.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Snapshot of a group list; other readers fill its settable values. Color may be null, meaning the list has no colour value
    /// of its own.
    /// </summary>
    public class SourceGroupList
    {
        #region SourceGroupList

        private readonly int _groupListId;
        private readonly bool _deleteWhenNotUsed;
        private readonly int? _color;
        private readonly int[] _groupIds;

        public int GroupListId => _groupListId;
        public bool DeleteWhenNotUsed => _deleteWhenNotUsed;
        public int? Color => _color;
        public int[] GroupIds => _groupIds;

        /// <summary>
        /// Leaves Name null, ShowTimer false, GroupListType at Tags and SummaryGranularity at None,
        /// their default values.
        /// </summary>
        public SourceGroupList(int groupListId, bool deleteWhenNotUsed, int? color, int[] groupIds)
        {
            _groupListId = groupListId;
            _deleteWhenNotUsed = deleteWhenNotUsed;
            _color = color;
            _groupIds = groupIds;
        }

        /// <summary>
        /// Name goes through its public setter. DeleteWhenNotUsed stays false and Color stays null.
        /// </summary>
        public SourceGroupList(int groupListId, string name, bool showTimer, SourceGroupListType groupListType, SourceTimeLineGranularity summaryGranularity, int[] groupIds)
        {
            _groupListId = groupListId;
            _groupIds = groupIds;
            Name = name;
            ShowTimer = showTimer;
            GroupListType = groupListType;
            SummaryGranularity = summaryGranularity;
        }

        public bool ShowTimer { get; }
        public SourceGroupListType GroupListType { get; }
        public SourceTimeLineGranularity SummaryGranularity { get; }

        #endregion

        #region Values other readers fill

        public SourceGroupList()
        {
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsDefault { get; set; }
        public string Categories { get; set; }
        public string Key { get; set; }
        public string DefaultGroupKey { get; set; }

        #endregion
    }

    public enum SourceGroupListType
    {
        Tags,
        Category
    }

    /// <summary>
    /// None is the first member, so it is also the value of any granularity left unset.
    /// </summary>
    public enum SourceTimeLineGranularity
    {
        None,
        Day,
        Week,
        Month
    }
}
