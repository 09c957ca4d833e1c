/*
 * Increments a named counter in TimelineDbSequence on the caller's transaction and returns its new
 * value. The update runs first: when it touches no row, the name is new, so a row with Value 1 is
 * inserted and 1 is returned. Otherwise the value is read back, so a stored 6 becomes 7.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;

namespace Shared.Storage.Sqlite.Sequences
{
    /// <summary>
    /// Named counters kept in TimelineDbSequence; the first value of a new name is 1.
    /// </summary>
    public class SqliteSequence
    {
        public async Task<int> NextAsync(IDatabaseTransaction transaction, string name, CancellationToken cancellationToken)
        {
            var parameters = new[] { DbQueryParameter.Create("name", name) };
            var updated = await transaction.UpdateScalarAsync("update TimelineDbSequence set Value = Value + 1 where Id = @name", parameters, cancellationToken)
                .ConfigureAwait(false);
            if (updated == 0)
            {
                await transaction.UpdateScalarAsync("insert into TimelineDbSequence (Id, Value) values (@name, 1)", parameters, cancellationToken)
                    .ConfigureAwait(false);
                return 1;
            }

            var rows = await transaction.QueryAsync("select Value from TimelineDbSequence where Id = @name", parameters, cancellationToken)
                .ConfigureAwait(false);
            return Convert.ToInt32(rows[0][0]);
        }
    }
}
