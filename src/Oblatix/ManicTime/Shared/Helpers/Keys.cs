namespace Oblatix.ManicTime.Shared.Helpers
{
    /// <summary>
    /// Element names used in the XML text data of activities.
    /// </summary>
    public static class Keys
    {
        public static string TimeSpanValue() => "TimeSpanValue";

        public static string RelatedActivityIdKey() => "RelatedActivityId";
    }
}
