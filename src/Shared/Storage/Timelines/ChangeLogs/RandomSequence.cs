namespace Shared.Storage.Timelines.ChangeLogs
{
    /// <summary>
    /// An immutable counter; RandomSequenceExtensions.Next gives the following value.
    /// </summary>
    public class RandomSequence
    {
        public RandomSequence(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }
}
