using Shared.Storage.Timelines.ChangeLogs;

namespace Shared.Storage.Databases.Sql.Timelines
{
    /// <summary>
    /// A change log with the id and name of its stored document.
    /// </summary>
    public class SqlChangeLog : ChangeLog
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
