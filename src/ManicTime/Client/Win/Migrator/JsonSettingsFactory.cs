using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator
{
    /// <summary>
    /// Settings for the JSON the source stores and the migration writes: members one side does not
    /// know are skipped, and null values are left out.
    /// </summary>
    public static class JsonSettingsFactory
    {
        public static JsonSerializerSettings Create()
        {
            return new JsonSerializerSettings
            {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore
            };
        }
    }
}
