// Stand-in for the real System.Data.SqlServerCe assembly, implemented over SQLite (Mono.Data.Sqlite).
// Rewrites the program's SELECT TOP into SQLite's LIMIT:
//   SELECT TOP n ...  /  SELECT TOP (n) ...   ->   SELECT ... LIMIT n

using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    internal static class SqlDialect
    {
        private static readonly Regex SelectTop = new Regex(
            @"^(\s*SELECT\s+)TOP\s*(?:\(\s*(\d+)\s*\)|(\d+))\s+(.*?)(\s*;?\s*)$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public static string Translate(string sql)
        {
            var match = SelectTop.Match(sql);
            if (!match.Success)
                return sql;

            var count = match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value;
            return match.Groups[1].Value + match.Groups[4].Value + " LIMIT " + count + match.Groups[5].Value;
        }
    }
}
