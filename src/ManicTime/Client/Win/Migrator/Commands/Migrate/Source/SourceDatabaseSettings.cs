/*
 * Carries a source database's id, its instance name and an optional flag for whether that name is
 * the default instance, all fixed at construction and exposed read-only.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public class SourceDatabaseSettings
    {
        private readonly string _databaseId;
        private readonly string _instanceName;
        private readonly bool? _isDefaultInstanceName;

        public string DatabaseId
        {
            get { return _databaseId; }
        }

        public string InstanceName
        {
            get { return _instanceName; }
        }

        public bool? IsDefaultInstanceName
        {
            get { return _isDefaultInstanceName; }
        }

        public SourceDatabaseSettings(string databaseId, string instanceName, bool? isDefaultInstanceName)
        {
            _databaseId = databaseId;
            _instanceName = instanceName;
            _isDefaultInstanceName = isDefaultInstanceName;
        }
    }
}
