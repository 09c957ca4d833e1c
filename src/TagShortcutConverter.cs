using System.Linq;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagShortcuts;

/// <summary>
/// Copies each source tag shortcut's tags, note and key into the target shape.
/// </summary>
internal class TagShortcutConverter
{
    public static TagShortcut[] GetTagShortcuts(
        SourceDatabaseReader source,
        CancellationToken cancellationToken)
    {
        var sourceTagShortcuts = source.GetTagShortcuts(cancellationToken);
        // ToArray reads the whole source sequence eagerly.
        return sourceTagShortcuts.Select(t => new TagShortcut
            {
                Tags = t.Tags(),
                Notes = t.Note(),
                Key = t.Key()
            })
            .ToArray();
    }
}
