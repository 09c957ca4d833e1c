/*
 * Carries the columns of one server row as read; every numeric column is a nullable long, so a
 * NULL value in the row stays null here.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    /// <summary>
    /// One row of the source's servers; the stamps are the source's numeric time stamps.
    /// </summary>
    public class SourceServer
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public string ComputerName { get; set; }
        public string IpAddress { get; set; }
        public long? LastPing { get; set; }
        public long? TimelineCount { get; set; }
        /// <summary>
        /// A flag kept as a number, as the source stores it, not converted to bool.
        /// </summary>
        public long? IsTaggingEnabled { get; set; }
        public string RequestMessage { get; set; }
        public long? RequestMessageSent { get; set; }
        public string Status { get; set; }
        public string AuthenticationToken { get; set; }
        public string TaggingGuid { get; set; }
        public string ServerInfoGuid { get; set; }
        public string ServerInfo { get; set; }
        public long? Created { get; set; }
        public long? Modified { get; set; }
    }
}
