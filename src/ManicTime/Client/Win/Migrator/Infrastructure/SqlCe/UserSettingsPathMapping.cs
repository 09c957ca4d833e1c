namespace ManicTime.Client.Win.Migrator.Infrastructure.SqlCe
{
    /// <summary>
    /// Names under which the source keeps user settings.
    /// </summary>
    public static class UserSettingsPathMapping
    {
        public const string TagShortcutsXmlObjects = "TagShortcuts";
    }
}
