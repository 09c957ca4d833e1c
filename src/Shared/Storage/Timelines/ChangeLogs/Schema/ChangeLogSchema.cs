/*
 * Describes a change log's schema: a name, a timeline type and a fixed map of the four entity
 * types to their key properties. Activity has no key property. Group and Folder use Key, and
 * GroupList uses GroupIds.
 */
using System.Collections.Generic;

namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
    /// <summary>
    /// The entities a change log holds; every schema has the same four.
    /// </summary>
    public class ChangeLogSchema
    {
        public ChangeLogSchema(string name, TimelineType timelineType)
        {
            Name = name;
            TimelineType = timelineType;
            // Each instance builds its own dictionary, so schemas never share one.
            Entities = new Dictionary<string, EntitySchema>
            {
                { EntityTypes.Activity, new EntitySchema(EntityTypes.Activity, null) },
                { EntityTypes.Group, new EntitySchema(EntityTypes.Group, "Key") },
                { EntityTypes.GroupList, new EntitySchema(EntityTypes.GroupList, "GroupIds") },
                { EntityTypes.Folder, new EntitySchema(EntityTypes.Folder, "Key") }
            };
        }

        public string Name { get; }

        public TimelineType TimelineType { get; }

        public IReadOnlyDictionary<string, EntitySchema> Entities { get; }
    }
}
