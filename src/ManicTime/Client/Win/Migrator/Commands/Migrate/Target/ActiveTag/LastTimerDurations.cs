using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class LastTimerDurations
    {
        public List<LastDurationKeyValuePair> DurationList { get; set; }

        /// <summary>
        /// Stores the given list itself, without copying, so later changes to that list show
        /// through DurationList.
        /// </summary>
        public LastTimerDurations(List<LastDurationKeyValuePair> durationList)
        {
            DurationList = durationList;
        }
    }
}
