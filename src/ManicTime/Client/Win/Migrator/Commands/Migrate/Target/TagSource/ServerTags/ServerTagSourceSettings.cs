namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.ServerTags
{
    /// <summary>
    /// Settings of a server tag source in the new shape: the address of its server.
    /// </summary>
    public class ServerTagSourceSettings
    {
        public ServerTagSourceSettings(string serverAddress)
        {
            ServerAddress = serverAddress;
        }

        public string ServerAddress { get; }
    }
}
