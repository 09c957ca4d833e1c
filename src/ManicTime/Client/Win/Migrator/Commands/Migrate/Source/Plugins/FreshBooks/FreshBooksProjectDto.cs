/*
 * A FreshBooks project as the source keeps it: id and name.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
    public class FreshBooksProjectDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
