/*
 * Stores Timesheet objects through a DocumentDatabase. The constructor configures that database to
 * keep them under the name Timesheets, and InsertAsync then passes each timesheet to CreateAsync.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace Shared.Storage.Timesheets
{
    public class TimesheetDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public TimesheetDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;
            // This runs before any insert, and again for each TimesheetDatabase built on the same
            // instance.
            this.documentDatabase.Configure(DocumentConfiguration.Create<Timesheet>().Name("Timesheets"));
        }

        public Task<Timesheet> InsertAsync(Timesheet timesheet, CancellationToken cancellationToken)
        {
            return documentDatabase.CreateAsync(timesheet, cancellationToken);
        }
    }
}
