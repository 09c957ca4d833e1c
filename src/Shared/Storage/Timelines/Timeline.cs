/*
 * Immutable result of creating a timeline: its key, schema name and the change log the document
 * database stored.
 */
using Shared.Storage.Databases.Sql.Timelines;

namespace Shared.Storage.Timelines
{
    public class Timeline
    {
        public Timeline(string key, string schemaName, SqlChangeLog changeLog)
        {
            Key = key;
            SchemaName = schemaName;
            ChangeLog = changeLog;
        }

        public string Key { get; }

        public string SchemaName { get; }

        public SqlChangeLog ChangeLog { get; }
    }
}
