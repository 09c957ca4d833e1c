namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target
{
    /// <summary>
    /// Names of the settings the migration writes into the target.
    /// </summary>
    public static class SettingKeys
    {
        public const string ActiveTag = "ActiveTag";
        public const string ActiveServer = "ActiveServer";
        public const string AllOtherServers = "AllOtherServers";
        public const string LastViewedTagSource = "LastViewedTagSource";
    }
}
