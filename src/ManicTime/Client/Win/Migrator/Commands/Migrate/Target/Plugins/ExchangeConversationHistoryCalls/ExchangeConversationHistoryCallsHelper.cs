/*
 * Deserializes an Exchange conversation-history calls timeline's JSON text data and exposes the
 * Call and Party values of its Item as properties.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeConversationHistoryCalls.Dto;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeConversationHistoryCalls
{
    public static class ExchangeConversationHistoryCallsHelper
    {
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
        {
            var callsTextData = JsonConvert.DeserializeObject<ExchangeConversationHistoryCallsTextData>(textData);
            // Item is read without a null check, so JSON without it ends in an exception rather
            // than false.
            properties = new Dictionary<string, object>
            {
                { "Call", callsTextData.Item.Call },
                { "Party", callsTextData.Item.Party }
            };
            return true;
        }
    }
}
