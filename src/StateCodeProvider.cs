/// <summary>
/// Stands where the program reads its hidden numbers: each call returns the number it is given.
/// </summary>
internal static class StateCodeProvider
{
    public static int Get(int value) => value;
}
