namespace Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey
{
    /// <summary>
    /// One row of the entity key index: the entity that holds a key at a revision.
    /// </summary>
    public class EntityKeyItem
    {
        public EntityKeyItem(string entityName, string key, int revision, int entityId)
        {
            EntityName = entityName;
            Key = key;
            Revision = revision;
            EntityId = entityId;
        }

        public string EntityName { get; }

        public string Key { get; }

        public int Revision { get; }

        public int EntityId { get; }
    }
}
