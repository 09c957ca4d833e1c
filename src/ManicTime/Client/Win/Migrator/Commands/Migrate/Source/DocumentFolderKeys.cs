/*
 * Maps the two document folder kinds, web sites and files, between the shared DocumentTypes
 * values, the strings returned by the shared storage GetKey, and fixed property names. It follows
 * the computer-usage key pattern: fields computed at type initialization, dictionaries built from
 * them, and a display lookup made by inverting NameKeyHashPairs.
 */
using System.Collections.Generic;
using System.Linq;
using Oblatix.ManicTime.Shared.DocumentTracking;
using Oblatix.ManicTime.Shared.Helpers;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public class DocumentFolderKeys
    {
        private static readonly string dbWebSites = DocumentTypes.WebSite;
        private static readonly string dbFiles = DocumentTypes.File;

        /// <summary>
        /// These read dbWebSites and dbFiles above them and must stay before NameKeyHashPairs,
        /// because static fields initialize in declaration order.
        /// </summary>
        public static readonly string WebSites = Oblatix.ManicTime.Shared.Storage.Keys.DocumentFolderKeys.GetKey(dbWebSites);
        public static readonly string Files = Oblatix.ManicTime.Shared.Storage.Keys.DocumentFolderKeys.GetKey(dbFiles);



        private static readonly Dictionary<string, string> NameKeyHashPairs = new Dictionary<string, string>
        {
            {WebSites, dbWebSites},
            {Files, dbFiles}
        };

        /// <summary>
        /// Keyed by the DocumentTypes values rather than by GetKey strings, and returns literal
        /// property names for them.
        /// </summary>
        private static readonly Dictionary<string, string> KeyHashPropertyPairs = new Dictionary<string, string>()
        {
            {dbWebSites, "WebSites" },
            {dbFiles, "Files" }
        };

        private static readonly Dictionary<string, string> KeyHashDisplayPairs =
            NameKeyHashPairs.ToDictionary(k => k.Value, k => k.Key);

        public static string GetDisplayKeyFromKeyHash(string keyHash)
        {
            string displayKey;

            KeyHashDisplayPairs.TryGetValue(keyHash, out displayKey);

            return displayKey;
        }

        public static string GetDisplayNameFromKeyHash(string keyHash)
        {
            // ReSharper disable once MergeCastWithTypeCheck
            var value = keyHash as string;
            return value != null
                ? KeyHashPropertyPairs.GetValueOrDefault(value)
                : null;
        }

        public static string GetKeyHashFromKey(string key)
        {
            return Oblatix.ManicTime.Shared.Storage.Keys.DocumentFolderKeys.GetKeyHash(key);
        }
    }
}
