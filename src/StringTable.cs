/// <summary>
/// Stands where the program reads its hidden texts. It knows none of them: each id gives a plain
/// marker, such as "#20442", so the code runs and shows where text is hidden.
/// </summary>
internal static class StringTable
{
    public static string Get(int id) => "#" + id;
}
