/*
 * A document stored for a server, linked to it by ServerGuid, with its data as text.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    public class SourceServerDocument
    {
        public int DocumentId { get; set; }
        public string ServerGuid { get; set; }
        public string Data { get; set; }
    }
}
