/*
 * QuickBooks export settings from the source: company file and employee name.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport
{
    public class SourceQuickBooksExportSettings
    {
        public string CompanyFile { get; set; }
        public string EmployeeName { get; set; }
    }
}
