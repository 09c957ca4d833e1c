using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
	public static class TagSourceHelper
	{
		public static System.Tuple<int, TagSourceInstanceDocument>[] CreateTagSourceInstanceDocuments(SourceDatabaseReader sourceDatabaseReader, MigrationInfo migrationInfo, CancellationToken cancellationToken)
		{
			// Each new document is paired with its old instance id so the caller can map old ids
			// to new ones.
			return sourceDatabaseReader.ReadTagSourceInstanceDocuments(cancellationToken).WhereNotMigrated(sourceDatabaseReader, migrationInfo, cancellationToken).Select(item => new System.Tuple<int, TagSourceInstanceDocument>(item.Id, CreateTagSourceInstanceDocument(item))).ToArray();
		}

		private static IEnumerable<SourceTagSourceInstanceDocument> WhereNotMigrated(this IEnumerable<SourceTagSourceInstanceDocument> documents, SourceDatabaseReader sourceDatabaseReader, MigrationInfo migrationInfo, CancellationToken cancellationToken)
		{
			foreach (var document in documents)
			{
				SourceTagSourceDocumentBase result;
				// Instances of type "url" or "file" are checked by their own id; every other type
				// is checked by the id of the tag source document looked up from the database.
				if (document.TagSource.TagSourceType == "url" || document.TagSource.TagSourceType == "file")
				{
					result = document;
				}
				else
				{
					result = sourceDatabaseReader.ReadTagSourceDocument(document.TagSource.Id, cancellationToken);
				}
				
				// An instance is kept only when its checked document exists and its id is marked
				// as migrated; all others are skipped.
				if (result == null || !migrationInfo.IsTagSourceIdMigrated(result.Id))
					continue;
				
				yield return document;
			}
		}

		private static TagSourceInstanceDocument CreateTagSourceInstanceDocument(SourceTagSourceInstanceDocument item)
		{
			// A null DocumentJson is passed to the deserializer as an empty string.
			return new TagSourceInstanceDocument
					{
						TagId = item.TagSource.Id,
						TagSourceId = item.TagSourceParent.Id,
						TagSourceType = item.TagSource.TagSourceType,
						OrderPriority = item.TagSource.TagOrderPriority,
						SourceDocument = JsonConvert.DeserializeObject<ExpandoObject>(item.TagSource.DocumentJson ?? string.Empty, JsonSettingsFactory.Create())
					};
		}

		public static TagCombinationListDto[] CreateTagSourceInstanceCacheDocuments(SourceDatabaseReader sourceDatabaseReader, Dictionary<int, int> migratedTagSourceInstanceIdMap, CancellationToken cancellationToken)
		{
			// Read into an array once because it is searched again for every entry in the id map.
			var tagSourceInstanceCacheDocumentArray = sourceDatabaseReader.ReadTagSourceInstanceCacheDocuments(cancellationToken).ToArray();
			// One result per map entry, using the first cache document with the old id and the new
			// id as the key; entries with no cache document are dropped.
			return migratedTagSourceInstanceIdMap.Select(pair => CreateTagSourceInstanceCacheDocument(tagSourceInstanceCacheDocumentArray.FirstOrDefault(item => item.TagSourceInstanceId == pair.Key), pair.Value)).Where(item => item != null).ToArray();
		}

		private static TagCombinationListDto CreateTagSourceInstanceCacheDocument(SourceTagSourceInstanceCacheDocument document, int tagSourceInstanceId)
		{
			if (document == null)
				return null;
			
			return new TagCombinationListDto
					{
						Id = tagSourceInstanceId,
						TagCombinations = document.TagCombinationItems.Select(item => new TagCombinationDto(item.TagCombination, item.TagCount)).ToArray(),
						TagCounts = document.TagCounts,
					};
		}
	}
}
