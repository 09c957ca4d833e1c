/*
 * Deserializes a Moves timeline's JSON text data and returns its Place and Type as a two-entry
 * property dictionary. Success is always reported, and parse errors surface as exceptions from
 * JsonConvert.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.Moves;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.Moves
{
    public static class MovesHelper
    {
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
        {
            var movesTextData = JsonConvert.DeserializeObject<MovesTextData>(textData);
            properties = new Dictionary<string, object>
            {
                { "Place", movesTextData.Place },
                { "Type", movesTextData.Type }
            };
            return true;
        }
    }
}
