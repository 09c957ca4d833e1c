namespace Shared.Storage.Timelines.ChangeLogs
{
    /// <summary>
    /// A timeline's list of changes: the range of local sequences it holds and its version.
    /// </summary>
    public class ChangeLog
    {
        public string Key { get; set; }

        public string SchemaName { get; set; }

        public int? FirstSequence { get; set; }

        public int? LastSequence { get; set; }

        public int Version { get; set; }
    }
}
