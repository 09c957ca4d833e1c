/// <summary>
/// Holds a primary and a secondary text string and has no behavior.
/// </summary>
internal class TextPair
{
    public string PrimaryText { get; set; }

    public string SecondaryText { get; set; }
}
