/*
 * A plain settable holder for one controller name, with no behavior.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
    public class SourceLastActiveTagController
    {
        public string ControllerName { get; set; }
    }
}
