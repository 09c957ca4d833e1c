/*
 * Holds a timesheet's saved date range: its range type and two whole numbers, From and To. They
 * are stored as given, with no check that From is not above To.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public class SourceDateRangeViewSave
    {
        #region SourceDateRangeViewSave

        private SourceDateRangeType _dateRangeType;
        private int _from;
        private int _to;

        public SourceDateRangeType DateRangeType
        {
            get => _dateRangeType;
            set => _dateRangeType = value;
        }

        public int From
        {
            get => _from;
            set => _from = value;
        }

        public int To
        {
            get => _to;
            set => _to = value;
        }
        #endregion
    }
}
