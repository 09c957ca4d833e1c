namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    /// <summary>
    /// A tag source as the source database lists it, apart from its instances.
    /// </summary>
    public class SourceTagSourceDocument : SourceTagSourceDocumentBase
    {
        private readonly int _id;

        public SourceTagSourceDocument(int id)
        {
            _id = id;
        }

        public override int Id => _id;
    }
}
