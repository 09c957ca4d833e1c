/*
 * Passes console entries from the migrator straight to the shared logger.
 */
using ManicTime.Client.Win.Migrator.Infrastructure.ConsoleWriting;
using Oblatix.ManicTime.Client.Win.Logging;

namespace ManicTime.Client.Win.Migrator.Infrastructure.Logging
{
    public static class MigratorLogger
    {
        public static void Log(ConsoleEntry entry) => Logger.Write(entry);
    }
}
