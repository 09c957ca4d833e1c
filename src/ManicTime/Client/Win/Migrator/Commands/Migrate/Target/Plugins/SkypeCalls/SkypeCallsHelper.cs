/*
 * Sets the target schema name of Skype calls timelines to SkypeCallsTimeline and always succeeds.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.SkypeCalls
{
    public static class SkypeCallsHelper
    {
        public static bool MigrateTargetValues(out string schemaName)
        {
            schemaName = "SkypeCallsTimeline";
            return true;
        }
    }
}
