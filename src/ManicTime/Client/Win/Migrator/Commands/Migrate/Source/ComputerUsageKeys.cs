/*
 * Translates computer-usage keys between three forms for the source side of the migration: the
 * strings from the shared storage GetKey, the shared storage key constants, and the shared
 * data-layer ComputerUsageKeys constants. The four public fields are computed once at type
 * initialization. Two dictionaries are built from them, and a third is made by inverting the
 * first. The lookups therefore cover only these four usage states.
 */
using System.Collections.Generic;
using System.Linq;
using Oblatix.ManicTime.Shared.Helpers;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public static class ComputerUsageKeys
    {
        private const string Prefix = "ManicTime/";
        private const string ActiveName = Prefix + "Active";
        private const string AwayName = Prefix + "Away";
        private const string SessionLockedName = Prefix + "SessionLocked";
        private const string PowerOffName = Prefix + "PowerOff";

        /// <summary>
        /// Static fields initialize in declaration order, so these four must stay above
        /// NameKeyHashPairs. If they were moved below it, they would still be null when the
        /// dictionary is built, and adding a null key would make the type initializer throw.
        /// </summary>
        public static readonly string Active = Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.GetKey(Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.Active);
        public static readonly string Away = Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.GetKey(Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.Away);
        public static readonly string SessionLocked = Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.GetKey(Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.SessionLocked);
        public static readonly string PowerOff = Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.GetKey(Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.PowerOff);

        private static readonly Dictionary<string, string> NameKeyHashPairs = new Dictionary<string, string>
        {
            {Active, Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.Active},
            {Away, Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.Away},
            {SessionLocked, Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.SessionLocked},
            {PowerOff, Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.PowerOff},
        };
        private static readonly Dictionary<string, string> KeyHashPropertyPairs = new Dictionary<string, string>()
        {
            {Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.Active, Oblatix.ManicTime.Shared.Data.Computer.ComputerUsageKeys.Active },
            {Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.Away, Oblatix.ManicTime.Shared.Data.Computer.ComputerUsageKeys.Away},
            {Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.SessionLocked, Oblatix.ManicTime.Shared.Data.Computer.ComputerUsageKeys.SessionLocked},
            {Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.PowerOff, Oblatix.ManicTime.Shared.Data.Computer.ComputerUsageKeys.PowerOff}
        };

        /// <summary>
        /// Inverts NameKeyHashPairs, so a storage constant maps back to its GetKey string. If two
        /// constants ever coincided, ToDictionary would throw on the duplicate key.
        /// </summary>
        private static readonly Dictionary<string, string> KeyHashDisplayPairs =
            NameKeyHashPairs.ToDictionary(k => k.Value, k => k.Key);

        public static string GetDisplayKeyFromKeyHash(string keyHash)
        {
            string displayKey;

            // An unknown key leaves displayKey null, so the method returns null instead of
            // throwing. A null keyHash still throws, because Dictionary rejects null keys.
            KeyHashDisplayPairs.TryGetValue(keyHash, out displayKey);

            return displayKey;
        }

        public static string GetDisplayNameFromKeyHash(string keyHash)
        {
            // ReSharper disable once MergeCastWithTypeCheck
            var value = keyHash as string;
            // The cast does not change a string, so this branch only turns a null keyHash into a
            // null result before the lookup.
            return value != null
                ? KeyHashPropertyPairs.GetValueOrDefault(value)
                : null;
        }

        public static string GetKeyHashFromKey(string key)
        {
            return Oblatix.ManicTime.Shared.Storage.Keys.ComputerUsageKeys.GetKeyHash(key);
        }
    }
}
