/// <summary>
/// Joins the parts of a query text in order.
/// </summary>
internal static class QueryBuilder
{
    public static string Build(params string[] parts) => string.Concat(parts);
}
