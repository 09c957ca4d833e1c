// Stand-in for the real System.Data.SqlServerCe assembly, implemented over SQLite (Mono.Data.Sqlite).
// Errors from SQLite are wrapped in this type.

namespace System.Data.SqlServerCe
{
    public class SqlCeException : Exception
    {
        public SqlCeException(string message)
            : base(message)
        {
        }

        public SqlCeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
