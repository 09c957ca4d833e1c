/*
 * Base of source tag source documents; each subclass supplies its Id.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    public abstract class SourceTagSourceDocumentBase
    {
        public abstract int Id { get; }
    }
}
