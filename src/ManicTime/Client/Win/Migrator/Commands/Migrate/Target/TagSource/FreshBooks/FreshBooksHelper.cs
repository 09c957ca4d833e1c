/*
 * Rewrites a FreshBooks tag source's stored settings JSON from the source layout into the
 * FreshBooksTagSourceSettings layout. Each setting field is copied across unchanged. The
 * per-project daily documents are read from the source database and embedded under Documents. The
 * new JSON is then written back into the same document object, which is returned.
 */
using System.Linq;
using System.Threading;
using Newtonsoft.Json; 
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource;

// ReSharper disable InconsistentNaming

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
    public static class FreshBooksHelper
    {
        public static SourceTagSourceInstanceDocument MigrateDocument(
            SourceTagSourceInstanceDocument document,
            SourceDatabaseReader sourceDatabaseReader,
            CancellationToken cancellationToken)
        {
            var settings = JsonConvert.DeserializeObject<SourceFreshBooksTagSourceSettings>(document.SerializedSettings);

            // Each record read here is reshaped below with its Index rebuilt through CreateIndex,
            // so the date comes out as invariant yyyy-MM-dd and the project id as a plain integer;
            // for example, project 42 gives yyyy-MM-dd/42 for that day.
            var documents = sourceDatabaseReader.GetFreshBooksDailyTimeEntryPerProjects(cancellationToken);
            
            var migratedSettings = new FreshBooksTagSourceSettings()
            {
                FreshBooksOAuthCredentials = settings.FreshBooksOAuthCredentials,
                LastWorkUpdateFrom = settings.LastWorkUpdateFrom,
                LastWorkUpdateTo = settings.LastWorkUpdateTo,
                EnableRounding =  settings.EnableRounding,
                NeverRoundToZero = settings.NeverRoundToZero,
                ProjectModelItems = settings.ProjectModelItems,
                RoundingPrecisionInMinutes = settings.RoundingPrecisionInMinutes,
                GroupByOption = settings.GroupByOption,
                RoundingOption = settings.RoundingOption,
                Documents = documents.Select(x => new FreshBooksDailyTimeEntryPerProjectDocument()
                    {
                        PluginOwnedTimeEntryIds = x.PluginOwnedTimeEntryIds,
                        Index = FreshBooksDailyTimeEntryPerProjectDocument.CreateIndex(x.GetProjectId().ToString(), x.GetDate())
                    })
                    .ToArray()
            };
            
            // Mutates and returns the caller's document rather than a new one.
            document.SerializedSettings = JsonConvert.SerializeObject(migratedSettings, JsonSettingsFactory.Create());
            return document;
        }
    }
}
