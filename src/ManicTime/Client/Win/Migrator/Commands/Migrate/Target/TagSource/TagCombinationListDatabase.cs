/*
 * Registers the tag combination list document under its collection name and key before any save,
 * then writes each list as a new document.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    /// <summary>
    /// Stores the tag combination lists, one document per tag source instance, keyed by its id.
    /// </summary>
    public class TagCombinationListDatabase
    {
        private readonly DocumentDatabase _documentDatabase;

        public TagCombinationListDatabase(DocumentDatabase documentDatabase)
        {
            _documentDatabase = documentDatabase;
            // Registration happens in the constructor, so every instance is configured before
            // SaveAsync runs; the name and key set here decide where lists are stored.
            _documentDatabase.Configure(DocumentConfiguration.Create<TagCombinationListDto>()
                .Name("TagCombinationLists")
                .Key(x => x.Id, false));
        }

        public Task<TagCombinationListDto> SaveAsync(TagCombinationListDto tagCombinationList, CancellationToken cancellationToken)
        {
            return _documentDatabase.CreateAsync(tagCombinationList, cancellationToken);
        }
    }
}
