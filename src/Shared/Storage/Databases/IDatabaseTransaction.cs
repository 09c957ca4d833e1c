using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Storage.Databases
{
    /// <summary>
    /// A transaction on the database; disposing it without CommitAsync rolls it back.
    /// </summary>
    public interface IDatabaseTransaction : IDisposable
    {
        /// <summary>
        /// Inserts each row with one statement, its values taken in the order of the table's columns.
        /// </summary>
        Task InsertAsync(string table, DbRow[] rows, CancellationToken cancellationToken);

        /// <summary>
        /// Runs any statement and returns the rows it changed, or for a query the rows it returned.
        /// Parameters the statement does not name are ignored.
        /// </summary>
        Task<int> UpdateScalarAsync(string sql, DbQueryParameter[] parameters, CancellationToken cancellationToken);

        /// <summary>
        /// Returns every row as its column values; database nulls come back as null.
        /// </summary>
        Task<List<object[]>> QueryAsync(string sql, DbQueryParameter[] parameters, CancellationToken cancellationToken);

        Task CommitAsync(CancellationToken cancellationToken);
    }
}
