using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Planner
{
    /// <summary>
    /// The source holds data the migration cannot carry over.
    /// </summary>
    public class PlannerMigrationException : Exception
    {
        public PlannerMigrationException(string message) : base(message)
        {
        }
    }
}
