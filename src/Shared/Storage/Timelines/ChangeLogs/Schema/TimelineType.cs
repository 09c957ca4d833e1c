/*
 * Wraps a timeline type's key; null or empty is not rejected.
 */
namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
    public class TimelineType
    {
        public TimelineType(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }
}
