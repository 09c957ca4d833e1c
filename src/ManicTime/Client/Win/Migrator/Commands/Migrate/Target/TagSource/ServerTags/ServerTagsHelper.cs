/*
 * Migrates a server tag source document only when its planner id matches the local serial number
 * in MigrationInfo, replacing its settings with a newly built ServerTagSourceSettings. Otherwise
 * it returns null, which callers must handle.
 */
using Newtonsoft.Json;

// ReSharper disable InconsistentNaming

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.ServerTags
{
    public static class ServerTagsHelper
    {
        public static ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource.SourceTagSourceInstanceDocument MigrateDocument(
            ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource.SourceTagSourceInstanceDocument document,
            MigrationInfo migrationInfo)
        {
            var settings = JsonConvert.DeserializeObject<
                ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource.SourceServerTagSourceSettings>(document.SerializedSettings);

            ServerTagSourceSettings migratedSettings;
            if (migrationInfo.LocalSerialNumber == settings.PlannerId)
            {
                migratedSettings = new ServerTagSourceSettings(string.Empty);
            }
            else
            {
                // No old setting survives on the matching path, and on a mismatch the document is
                // left untouched.
                return null;
            }
            
            document.SerializedSettings = JsonConvert.SerializeObject(migratedSettings, JsonSettingsFactory.Create());
            return document;
        }
    }
}
