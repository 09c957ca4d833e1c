namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Immutable snapshot of a group list. Color may be null, meaning the list has no colour value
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
        /// <summary>
        /// Returns the array the constructor received, not a copy, so its elements can still be
        /// changed through this property.
        /// </summary>
        public int[] GroupIds => _groupIds;

        public SourceGroupList(int groupListId, bool deleteWhenNotUsed, int? color, int[] groupIds)
        {
            _groupListId = groupListId;
            _deleteWhenNotUsed = deleteWhenNotUsed;
            _color = color;
            _groupIds = groupIds;
        }

        #endregion
    }
}
