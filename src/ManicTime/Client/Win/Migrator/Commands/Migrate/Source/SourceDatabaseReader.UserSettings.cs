/*
 * Reads timesheets, tag shortcuts and local tag source definitions from the source database as
 * lazy sequences of deserialized JSON. Each method opens a log scope and its own connection, and
 * both stay open until the caller finishes or disposes the enumeration; cancellation is checked
 * once, when enumeration starts.
 */
using System.Collections.Generic;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets;
using ManicTime.Client.Win.Migrator.Infrastructure;
using ManicTime.Client.Win.Migrator.Infrastructure.SqlCe;
using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        public IEnumerable<SourceTimeSheet> ReadTimeSheets(CancellationToken cancellationToken)
        {
            using (ActivityScope.Start(nameof(ReadTimeSheets), null))
            {
                // Because the body is an iterator, this runs on the first MoveNext, not when the
                // method is called, and later rows are not checked.
                cancellationToken.ThrowIfCancellationRequested();
                using (var connection = OpenConnection(cancellationToken))
                {
                    var command = "SELECT * FROM TimeSheet";
                    var rows = SqlCeExecutor.ExecuteReader(connection, command);
                    foreach (var row in rows)
                    {
                        // The JSON is taken from the first column of SELECT *, so it relies on
                        // column order, and it must be text: a byte array there fails the cast.
                        var timeSheetJson = (string)row[0];
                        yield return JsonConvert.DeserializeObject<SourceTimeSheet>(timeSheetJson, JsonSettingsFactory.Create());
                    }
                }
            }
        }

        public IEnumerable<SourceTagShortcut> ReadTagShortcuts(CancellationToken cancellationToken)
        {
            using (ActivityScope.Start(nameof(ReadTagShortcuts), null))
            {
                cancellationToken.ThrowIfCancellationRequested();
                using (var connection = OpenConnection(cancellationToken))
                {
                    // The query is parameterized by setting name and capped at 1000 rows
                    // (MaxUserSettingValues), so any further stored values are not read.
                    var command = SourceDatabaseQueryHelper.GetSelectTopNUserSettingValuesCommand(UserSettingsPathMapping.TagShortcutsXmlObjects);
                    var rows = SqlCeExecutor.ExecuteReader(connection, command);
                    foreach (var row in rows)
                    {
                        var json = (string)row[0];
                        yield return JsonConvert.DeserializeObject<SourceTagShortcut>(json, JsonSettingsFactory.Create());
                    }
                }
            }
        }

        public IEnumerable<SourceTagSourceInstanceDocument> ReadTagSourceUserSettings(CancellationToken cancellationToken)
        {
            using (ActivityScope.Start(nameof(ReadTagSourceUserSettings), null))
            {
                cancellationToken.ThrowIfCancellationRequested();
                using (var connection = OpenConnection(cancellationToken))
                {
                    // Only local app usage and activity monitor sources are read; Definition holds
                    // the JSON and Data holds the older settings bytes.
                    var commandText =
                        @"SELECT Definition, Data
                        FROM TagSource ts
                        WHERE (ts.ProviderType = 'LocalAppUsageV4' OR ts.ProviderType = 'LocalActivityMonitor')";
                    var rows = SqlCeExecutor.ExecuteReader(connection, commandText);
                    foreach (var row in rows)
                    {
                        var json = (string)row[0];
                        var document = JsonConvert.DeserializeObject<SourceTagSourceInstanceDocument>(json, JsonSettingsFactory.Create());
                        var data = (byte[])row[1];
                        // Runs before yield, so callers get a definition whose missing settings
                        // are already filled from Data.
                        SourceTagCompatibility.Convert(document, data);
                        yield return document;
                    }
                }
            }
        }
    }
}
