namespace Shared.Storage.Timelines.ChangeLogs
{
    public static class RandomSequenceExtensions
    {
        /// <summary>
        /// Returns the following value; a null sequence starts at 1.
        /// </summary>
        public static RandomSequence Next(this RandomSequence sequence)
        {
            return new RandomSequence(sequence == null ? 1 : sequence.Value + 1);
        }
    }
}
