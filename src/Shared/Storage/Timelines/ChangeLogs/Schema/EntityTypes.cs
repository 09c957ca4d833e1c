/*
 * Entity type names, used as the keys of each ChangeLogSchema's entity map.
 */
namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
    public static class EntityTypes
    {
        public const string Activity = "Activity";
        public const string Group = "Group";
        public const string GroupList = "GroupList";
        public const string Folder = "Folder";
    }
}
