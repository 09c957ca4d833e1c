/*
 * Pairs a string key with a TimeSpan duration, as a settable entry.
 */
using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
    public class SourceLastDurationKeyValuePair
    {
        public string Key { get; set; }
        public TimeSpan Value { get; set; }
    }
}
