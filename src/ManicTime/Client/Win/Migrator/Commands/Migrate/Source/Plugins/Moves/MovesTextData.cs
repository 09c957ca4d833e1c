/*
 * Text data of a Moves entry: a place and its type.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.Moves
{
    public class MovesTextData
    {
        public string Place { get; set; }
        public string Type { get; set; }
    }
}
