using System.Threading;
using System.Threading.Tasks;

namespace Shared.Storage.Databases.Sql.Timelines
{
    /// <summary>
    /// The tables of each change log: its changes and their content.
    /// </summary>
    public interface ISqlTimelineDatabaseProvider
    {
        /// <summary>
        /// Returns the quoted table name, ready to be put in SQL.
        /// </summary>
        string GetChangesTable(string changeLogKey);

        /// <summary>
        /// Returns the quoted table name, ready to be put in SQL.
        /// </summary>
        string GetContentTable(string changeLogKey);

        Task CreateTablesAsync(IDatabaseTransaction transaction, string changeLogKey, CancellationToken cancellationToken);
    }
}
