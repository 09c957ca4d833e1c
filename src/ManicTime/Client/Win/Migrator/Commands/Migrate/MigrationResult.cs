/*
 * Process-wide flag that the startup migration sets true once every phase returns.
 */
using PropertyChanged;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    public static class MigrationResult
    {
        public static bool Completed { get; set; }
    }
}
