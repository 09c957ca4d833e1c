/*
 * Holds a timesheet's saved column options: the comment and zero-result flags and the chosen
 * column types as integers. All are plain settable values; ColumnTypes is kept by reference and
 * may be null.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public class SourceColumnsViewSave
    {
        #region SourceColumnsViewSave

        private bool _includeComments;
        private bool _hideZeroResultColumns;
        private int[] _columnTypes;

        public bool IncludeComments
        {
            get => _includeComments;
            set => _includeComments = value;
        }

        public bool HideZeroResultColumns
        {
            get => _hideZeroResultColumns;
            set => _hideZeroResultColumns = value;
        }

        public int[] ColumnTypes
        {
            get => _columnTypes;
            set => _columnTypes = value;
        }
        
        #endregion
    }
}
