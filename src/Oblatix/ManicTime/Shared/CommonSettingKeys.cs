namespace Oblatix.ManicTime.Shared
{
    /// <summary>
    /// Settings the source client and the target share.
    /// </summary>
    public static class CommonSettingKeys
    {
        public static readonly SettingKey LastTimerDurations = new SettingKey("LastTimerDurations");
    }
}
