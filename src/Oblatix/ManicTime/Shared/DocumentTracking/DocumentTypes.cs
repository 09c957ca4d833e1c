namespace Oblatix.ManicTime.Shared.DocumentTracking
{
    /// <summary>
    /// The kinds of tracked documents, as the source database stores them.
    /// </summary>
    public static class DocumentTypes
    {
        public const string WebSite = "WebSite";
        public const string File = "File";
    }
}
