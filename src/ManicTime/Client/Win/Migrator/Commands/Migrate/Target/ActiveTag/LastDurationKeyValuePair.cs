/*
 * Holds one named duration as a string key and a TimeSpan value, both set through the constructor.
 */
using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class LastDurationKeyValuePair
    {
        public string Key { get; set; }

        public TimeSpan Value { get; set; }

        public LastDurationKeyValuePair(string key, TimeSpan value)
        {
            Key = key;
            Value = value;
        }
    }
}
