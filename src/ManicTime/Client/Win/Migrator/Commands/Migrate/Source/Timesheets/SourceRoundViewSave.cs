/*
 * Holds a timesheet's saved rounding options: whether rounding is on, its precision as a whole
 * number, the RoundingOption from the shared timesheet library, and the NeverRoundToZero flag. All
 * four are plain settable values with no range checks.
 */
using Oblatix.ManicTime.Shared.TimeSheet;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public class SourceRoundViewSave
    {
        #region SourceRoundViewSave

        private bool _enableRounding;
        private int _roundingPrecision;
        private RoundingOption _roundingOption;
        private bool _neverRoundToZero;

        public bool EnableRounding
        {
            get => _enableRounding;
            set => _enableRounding = value;
        }

        public int RoundingPrecision
        {
            get => _roundingPrecision;
            set => _roundingPrecision = value;
        }

        public RoundingOption RoundingOption
        {
            get => _roundingOption;
            set => _roundingOption = value;
        }

        public bool NeverRoundToZero
        {
            get => _neverRoundToZero;
            set => _neverRoundToZero = value;
        }

        #endregion
    }
}
