namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Snapshot of one folder row; the constructor sets its fields, Key and the values other readers
    /// fill can be set later.
    /// </summary>
    public class SourceFolder
    {
        #region SourceFolder

        private readonly int _folderId;
        private readonly string _displayName;
        private readonly int _color;
        private string _key;

        public int FolderId => _folderId;
        public string DisplayName => _displayName;
        public int Color => _color;
        public string Key
        {
            get => _key;
            set => _key = value;
        }

        public SourceFolder(int folderId, string displayName, int color, string key)
        {
            _folderId = folderId;
            _displayName = displayName;
            _color = color;
            _key = key;
        }

        #endregion

        #region Values other readers fill

        public SourceFolder()
        {
        }

        public int ID { get; set; }
        public int TimelineID { get; set; }
        public string Name { get; set; }

        #endregion
    }
}
