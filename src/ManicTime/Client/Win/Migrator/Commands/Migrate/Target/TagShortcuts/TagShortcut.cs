/*
 * Target-side tag shortcut: the tags and notes bound to one key.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagShortcuts
{
    public class TagShortcut
    {
        public string[] Tags { get; set; }

        public string Notes { get; set; }

        public char Key { get; set; }
    }
}
