/*
 * Holds the saved timeline selection as a string array, stored by reference and null until set.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public class SourceTimelineSelectViewSave
    {
        #region SourceTimelineSelectViewSave

        private string[] _selectedTimelines;

        public string[] SelectedTimelines
        {
            get { return _selectedTimelines; }
            set { _selectedTimelines = value; }
        }

        #endregion
    }
}
