namespace Oblatix.ManicTime.Shared.Storage.Keys
{
    /// <summary>
    /// Key hashes of the computer usage groups, as the source database stores them, and their keys.
    /// </summary>
    public static class ComputerUsageKeys
    {
        private const string Prefix = "ComputerUsage/";

        public const string Active = "Active";
        public const string Away = "Away";
        public const string SessionLocked = "SessionLocked";
        public const string PowerOff = "PowerOff";

        public static string GetKey(string keyHash) => Prefix + keyHash;

        public static string GetKeyHash(string key) => key.StartsWith(Prefix) ? key.Substring(Prefix.Length) : key;
    }
}
