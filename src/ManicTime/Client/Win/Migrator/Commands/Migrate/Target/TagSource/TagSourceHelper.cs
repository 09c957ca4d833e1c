/*
 * Converts tag-source instance documents and their cached tag combinations from a source database
 * into target DTOs during migration. Instance documents are read, kept only when their tag source
 * was migrated, and given provider-specific settings. Documents whose settings conversion returns
 * null are dropped, and the rest become target documents paired with their source DocumentId.
 * Cache documents are then matched by old instance id through a map from old to new ids, and each
 * one takes its new id.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.ServerTags;
using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
	public static class TagSourceHelper
	{
		public static System.Tuple<int, TagSourceInstanceDocument>[] CreateTagSourceInstanceDocuments(SourceDatabaseReader sourceDatabaseReader, MigrationInfo migrationInfo, CancellationToken cancellationToken)
		{
			// The pipeline runs lazily until ToArray. Each tuple keeps the source DocumentId
			// beside the new document, so the caller can pair old ids with new ones.
			return sourceDatabaseReader.ReadTagSourceInstanceDocuments(cancellationToken).WhereMigrated(sourceDatabaseReader, migrationInfo, cancellationToken).Select(item => MigrateSettings(item, sourceDatabaseReader, migrationInfo, cancellationToken)).Where(item => item != null).Select(item => new System.Tuple<int, TagSourceInstanceDocument>(item.DocumentId, CreateTagSourceInstanceDocument(item))).ToArray();
		}

		/// <summary>
		/// FreshBooks and server tag sources get their settings in the new shape; a server tag
		/// source of another planner gives null and is left out.
		/// </summary>
		private static SourceTagSourceInstanceDocument MigrateSettings(SourceTagSourceInstanceDocument document, SourceDatabaseReader sourceDatabaseReader, MigrationInfo migrationInfo, CancellationToken cancellationToken)
		{
			switch (document.ServiceProviderId)
			{
				case "FreshBooks":
					return FreshBooksHelper.MigrateDocument(document, sourceDatabaseReader, cancellationToken);
				case "ServerTags":
					return ServerTagsHelper.MigrateDocument(document, migrationInfo);
				// Providers other than these two keep their settings unchanged.
				default:
					return document;
			}
		}

		private static IEnumerable<SourceTagSourceInstanceDocument> WhereMigrated(this IEnumerable<SourceTagSourceInstanceDocument> documents, SourceDatabaseReader sourceDatabaseReader, MigrationInfo migrationInfo, CancellationToken cancellationToken)
		{
			foreach (var document in documents)
			{
				SourceTagSourceDocumentBase result;
				// The migration check for url and file instances uses their own Id. For other
				// providers it uses the Id of the tag source document found through the instance's
				// DocumentId.
				if (document.ServiceProviderId == "url" || document.ServiceProviderId == "file")
				{
					result = document;
				}
				else
				{
					result = sourceDatabaseReader.ReadTagSourceDocument(document.DocumentId, cancellationToken);
				}
				
				// A failed lookup (null) is skipped in the same way as an unmigrated id.
				if (result == null || !migrationInfo.IsTagSourceIdMigrated(result.Id))
					continue;
				
				// The original instance is yielded, not the looked-up tag source document.
				yield return document;
			}
		}

		private static TagSourceInstanceDocument CreateTagSourceInstanceDocument(SourceTagSourceInstanceDocument item)
		{
			// Null serialized settings are passed to the deserializer as an empty string.
			return new TagSourceInstanceDocument
					{
						ServiceProviderId = item.ServiceProviderId,
						Name = item.Name,
						StartingTags = item.StartingTags,
						IsApprovedTagSource = item.IsApprovedTagSource,
						Settings = JsonConvert.DeserializeObject<ExpandoObject>(item.SerializedSettings ?? string.Empty, JsonSettingsFactory.Create())
					};
		}

		public static TagCombinationListDto[] CreateTagSourceInstanceCacheDocuments(SourceDatabaseReader sourceDatabaseReader, Dictionary<int, int> migratedTagSourceInstanceIdMap, CancellationToken cancellationToken)
		{
			var tagSourceInstanceCacheDocumentArray = sourceDatabaseReader.ReadTagSourceInstanceCacheDocuments(cancellationToken).ToArray();
			// For each map entry, the first cache document with the old id is used, and entries
			// with no cache are dropped. For example, the map {5→12} plus a cache with
			// TagSourceInstanceId 5 gives a DTO with Id 12.
			return migratedTagSourceInstanceIdMap.Select(pair => CreateTagSourceInstanceCacheDocument(tagSourceInstanceCacheDocumentArray.FirstOrDefault(item => item.TagSourceInstanceId == pair.Key), pair.Value)).Where(item => item != null).ToArray();
		}

		private static TagCombinationListDto CreateTagSourceInstanceCacheDocument(SourceTagSourceInstanceCacheDocument document, int tagSourceInstanceId)
		{
			// A null document means the instance had no cache, and the caller filters that result
			// out.
			if (document == null)
				return null;
			
			return new TagCombinationListDto
					{
						Id = tagSourceInstanceId,
						TagCombinations = document.Tags.Select(item => new TagCombinationDto(item.Tags, item.TagCount)).ToArray(),
						TagCounts = document.TagCounts,
					};
		}
	}
}
