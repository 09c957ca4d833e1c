/*
 * Holds separate tag arrays and notes text for work and for break, as four independently settable
 * properties.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
    public class SourceLastPomodoroTag
    {
        public string[] LastWorkTags { get; set; }
        
        public string LastWorkNotes { get; set; }
        
        public string[] LastBreakTags { get; set; }
        
        public string LastBreakNotes { get; set; }
    }
}
