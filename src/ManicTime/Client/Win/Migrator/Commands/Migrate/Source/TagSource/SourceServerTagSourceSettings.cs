namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    /// <summary>
    /// Settings for a server tag source; the server identifier and the planner it belongs to are carried.
    /// </summary>
    public class SourceServerTagSourceSettings
    {
        #region SourceServerTagSourceSettings

        private int _serverId;

        public int ServerId
        {
            get => _serverId;
            set => _serverId = value;
        }

        /// <summary>
        /// The serial number of the planner the server tags belong to.
        /// </summary>
        public string PlannerId { get; set; }

        #endregion
    }
}
