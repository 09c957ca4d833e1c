namespace Shared.Storage.Timelines.ChangeLogs
{
    /// <summary>
    /// One entity revision added to a change log.
    /// </summary>
    public class Change
    {
        /// <summary>
        /// The change's local sequence once it is stored; null before.
        /// </summary>
        public int? Id { get; set; }

        public int EntityId { get; set; }

        public string EntityName { get; set; }

        public int? EntityRevision { get; set; }

        public int InternalVersion { get; set; }

        public EntityValues EntityValues { get; set; }
    }
}
