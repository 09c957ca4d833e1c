/*
 * Holds one timeline group. The full constructor stores every column as given, and the short one
 * fills only id, name and colour. WithoutFolder copies all values except the folder into a new
 * instance. Apart from Key, ID and Name, values are fixed at construction, so a change means
 * building a new group.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Snapshot of one group row; Key and the values other readers fill can be set after
    /// construction. FolderId is null when the group sits in no folder.
    /// </summary>
    public class SourceGroup
    {
        #region SourceGroup

        private readonly int _groupId;
        private readonly string _displayName;
        private readonly int _color;
        private readonly byte[] _icon16;
        private readonly byte[] _icon32;
        private readonly int? _folderId;
        private readonly string _textData;
        private string _key;
        private readonly bool _deleteWhenNotUsed;
        private readonly bool _skipColor;

        public int GroupId => _groupId;
        public string DisplayName => _displayName;
        public int Color => _color;
        public byte[] Icon16 => _icon16;
        public byte[] Icon32 => _icon32;
        public int? FolderId => _folderId;
        public string TextData => _textData;
        public string Key
        {
            get => _key;
            set => _key = value;
        }
        public bool DeleteWhenNotUsed => _deleteWhenNotUsed;
        public bool SkipColor => _skipColor;

        /// <summary>
        /// Arrays are stored by reference, not copied.
        /// </summary>
        public SourceGroup(int groupId, string displayName, int color, byte[] icon16, byte[] icon32, int? folderId, string textData, string key, bool deleteWhenNotUsed, bool skipColor)
        {
            _groupId = groupId;
            _displayName = displayName;
            _color = color;
            _icon16 = icon16;
            _icon32 = icon32;
            _folderId = folderId;
            _textData = textData;
            _key = key;
            _deleteWhenNotUsed = deleteWhenNotUsed;
            _skipColor = skipColor;
        }

        /// <summary>
        /// Leaves icons, folder, text data and key null and both flags false; a null colour gives
        /// Color 0.
        /// </summary>
        public SourceGroup(int groupId, string displayName, int? color)
            : this(groupId, displayName, color ?? 0, null, null, null, null, null, false, false)
        {
        }

        /// <summary>
        /// Returns a new group whose FolderId is null and whose other values, including the icon
        /// arrays by reference, are unchanged. The original keeps its folder.
        /// </summary>
        public SourceGroup WithoutFolder()
        {
            return new SourceGroup(
                _groupId,
                _displayName,
                _color,
                _icon16,
                _icon32,
                null,
                _textData,
                _key,
                _deleteWhenNotUsed,
                _skipColor);
        }

        #endregion

        #region Values other readers fill

        public SourceGroup()
        {
        }

        public int ID { get; set; }
        public string Name { get; set; }

        #endregion
    }
}
