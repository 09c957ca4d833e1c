namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Server
{
    /// <summary>
    /// A server as the settings keep it; the token is protected for the current user.
    /// </summary>
    public class ServerDto
    {
        public ServerDto(string id, string name, string address, bool isActive, string authenticationToken)
        {
            Id = id;
            Name = name;
            Address = address;
            IsActive = isActive;
            AuthenticationToken = authenticationToken;
        }

        public string Id { get; }
        public string Name { get; }
        public string Address { get; }
        public bool IsActive { get; }
        public string AuthenticationToken { get; }
    }
}
