/*
 * Holds a company file and an employee name, both set only through the constructor.
 */
namespace Shared.Storage.QuickBooksSettings
{
    public class QuickBooksExportSettings
    {
        public QuickBooksExportSettings(string companyFile, string employeeName)
        {
            CompanyFile = companyFile;
            EmployeeName = employeeName;
        }

        public string CompanyFile { get; }
        public string EmployeeName { get; }
    }
}
