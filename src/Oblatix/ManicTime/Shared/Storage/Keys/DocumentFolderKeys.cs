namespace Oblatix.ManicTime.Shared.Storage.Keys
{
    /// <summary>
    /// Keys of the document folders: a key is its key hash (the document type) under a fixed prefix.
    /// </summary>
    public static class DocumentFolderKeys
    {
        private const string Prefix = "Documents/";

        public static string GetKey(string keyHash) => Prefix + keyHash;

        public static string GetKeyHash(string key) => key.StartsWith(Prefix) ? key.Substring(Prefix.Length) : key;
    }
}
