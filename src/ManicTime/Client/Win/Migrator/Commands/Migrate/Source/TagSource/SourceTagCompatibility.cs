using System.Text;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    public static class SourceTagCompatibility
    {
        /// <summary>
        /// Older tag sources keep their settings in the data column rather than in the definition;
        /// those settings are taken into a definition that has none.
        /// </summary>
        public static void Convert(SourceTagSourceInstanceDocument document, byte[] data)
        {
            if (document.SerializedSettings == null && data != null)
                document.SerializedSettings = Encoding.UTF8.GetString(data);
        }
    }
}
