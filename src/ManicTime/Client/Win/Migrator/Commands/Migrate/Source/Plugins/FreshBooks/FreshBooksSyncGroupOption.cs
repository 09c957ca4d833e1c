/*
 * Declares one enum whose implicit values run from zero to two, so reordering members changes
 * them.
 */
using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
    public enum FreshBooksSyncGroupOption
    {
        DayTagNote,
        DayTagCombinedNotes,
        DayTagWithoutNotes,
    }
}
