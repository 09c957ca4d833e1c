using Oblatix.ManicTime.Shared.StartupServices;

internal partial class MigrationStartupService : IStartupService
{
}
