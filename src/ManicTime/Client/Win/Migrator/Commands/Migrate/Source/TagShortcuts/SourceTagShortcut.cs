/*
 * Holds one tag shortcut: its tag groups, notes and single-character key, plus settable values
 * other readers fill, such as title, pinned state and last use. Every member is a plain property
 * with no checks. TagGroups is stored by reference, and Key starts as '\0'.
 */
using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts
{
    public class SourceTagShortcut
    {
        #region SourceTagShortcut

        private string[] _tagGroups;
        private string _notes;
        private char _key;

        public string[] TagGroups
        {
            get => _tagGroups;
            set => _tagGroups = value;
        }

        public string Notes
        {
            get => _notes;
            set => _notes = value;
        }

        public char Key
        {
            get => _key;
            set => _key = value;
        }

        #endregion

        #region Values other readers fill

        public int Id { get; set; }
        public string KeyboardShortcutKey { get; set; }
        public string PathKey { get; set; }
        public string Title { get; set; }
        public bool IsPinned { get; set; }
        public int? PinnedOrderIndex { get; set; }
        public DateTime? LastUsageTimeUtc { get; set; }

        #endregion
    }
}
