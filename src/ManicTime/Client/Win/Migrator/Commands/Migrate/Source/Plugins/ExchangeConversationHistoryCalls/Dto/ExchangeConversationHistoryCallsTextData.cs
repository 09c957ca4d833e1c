/*
 * Text data of one Exchange conversation history entry, wrapping an item that names the call and
 * the party.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeConversationHistoryCalls.Dto
{
    public class ExchangeConversationHistoryCallsTextData
    {
        public ExchangeConversationHistoryCall Item { get; set; }
    }

    public class ExchangeConversationHistoryCall
    {
        public string Call { get; set; }
        public string Party { get; set; }
    }
}
