/*
 * Holds one row's values for InsertAsync, in the table's column order.
 */
namespace Shared.Storage.Databases
{
    public class DbRow
    {
        public DbRow(params object[] values)
        {
            Values = values;
        }

        public object[] Values { get; }
    }
}
