/*
 * Maps each tag shortcut read from the source database to a target TagShortcut, carrying its tag
 * groups, notes and key over unchanged.
 */
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagShortcuts;

internal class TagShortcutConverter
{
    public static TagShortcut[] GetTagShortcuts(
        SourceDatabaseReader source,
        CancellationToken cancellationToken)
    {
        var sourceTagShortcuts = source.ReadTagShortcuts(cancellationToken);
        // ToArray reads and converts every shortcut before the method returns.
        return sourceTagShortcuts.Select(t => new TagShortcut
            {
                Tags = t.TagGroups,
                Notes = t.Notes,
                Key = t.Key
            })
            .ToArray();
    }
}
