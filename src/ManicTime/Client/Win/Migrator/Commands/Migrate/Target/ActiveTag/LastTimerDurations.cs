/*
 * Holds a list of last timer durations and converts the source form implicitly. A null source
 * becomes null, a null source list gives a null DurationList, and each pair is copied into a new
 * LastDurationKeyValuePair.
 */
using System.Collections.Generic;
using System.Linq;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class LastTimerDurations
    {
        public List<LastDurationKeyValuePair> DurationList { get; set; }

        public LastTimerDurations(List<LastDurationKeyValuePair> durationList)
        {
            DurationList = durationList;
        }

        public static implicit operator LastTimerDurations(SourceLastTimerDurations source)
        {
            return source == null
                ? null
                : new LastTimerDurations(source.LastTimerDurationList?.Select(pair => new LastDurationKeyValuePair(pair.Key, pair.Value)).ToList());
        }
    }
}
