/*
 * Pairs tags with notes, both fixed at construction. Tags returns the array it was given, so
 * changes to its elements show through it.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class TagNoteCombination
    {
        private readonly string[] _tags;
        private readonly string _notes;

        public string[] Tags
        {
            get { return _tags; }
        }

        public string Notes
        {
            get { return _notes; }
            
        }

        public TagNoteCombination(string[] tags, string notes)
        {
            _tags = tags;
            _notes = notes;
        }
    }
}
