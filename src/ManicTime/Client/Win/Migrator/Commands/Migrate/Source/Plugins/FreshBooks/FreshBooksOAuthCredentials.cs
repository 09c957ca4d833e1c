/*
 * Holds the access and refresh tokens a FreshBooks tag source stores.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
    public class FreshBooksOAuthCredentials
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
