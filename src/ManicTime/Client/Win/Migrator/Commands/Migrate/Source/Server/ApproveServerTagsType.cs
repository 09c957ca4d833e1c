/*
 * Declares one three-member enum whose implicit values run from zero for None to two for Strict.
 */
using Autofac;
using Shared.Storage;
using Oblatix.ManicTime.Shared;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    public enum ApproveServerTagsType
    {
        None,
        Warn,
        Strict
    }
}
