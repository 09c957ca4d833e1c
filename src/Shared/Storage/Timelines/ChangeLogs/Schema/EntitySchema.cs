namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
    public class EntitySchema
    {
        public EntitySchema(string name, string keyProperty)
        {
            Name = name;
            KeyProperty = keyProperty;
        }

        public string Name { get; }

        /// <summary>
        /// The entity value that identifies the entity in the key index; null when it has none.
        /// </summary>
        public string KeyProperty { get; }
    }
}
