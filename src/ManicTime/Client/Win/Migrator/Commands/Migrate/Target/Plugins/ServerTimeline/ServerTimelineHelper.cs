/*
 * Rewrites a server timeline's source address, replacing a local server id with that server's
 * address. It returns false for a malformed address, an unknown server, or a key that is already
 * mapped.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;
using System.Linq;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ServerTimeline
{
    public static class ServerTimelineHelper
    {
        public static bool MigrateTargetValues(SourceTimeline sourceTimeline,
            out string timelineKey,
            out string sourceAddress,
            MigrationInfo migrationInfo)
        {
            timelineKey = null;
            sourceAddress = sourceTimeline.SourceAddress;

            // The address needs exactly three colon-separated parts, e.g. 7:abc:x. The first part
            // is the server id, the second becomes the key, and the third is dropped.
            var parts = sourceAddress.Split(':');
            if (parts.Length != 3)
                return false;

            if (!int.TryParse(parts[0], out var serverId))
                return false;

            if (!migrationInfo.ServerTimelineAddresses.TryGetValue(serverId, out var serverAddress))
                return false;

            var matchKey = parts[1];
            timelineKey = matchKey;

            // If any mapped target timeline already has this key, the method returns false with
            // timelineKey still set.
            if (migrationInfo.SourceTimelineIdToTargetTimelineMap.Values.Any(viewTimeline => viewTimeline.TimelineKey == matchKey))
                return false;

            // For 7:abc:x with server 7 mapped to host, the result is host:abc. On every false
            // path, sourceAddress keeps the original value.
            sourceAddress = serverAddress + ":" + timelineKey;
            return true;
        }
    }
}
