/*
 * Declares two enums without explicit values, so each member is numbered from zero in declaration
 * order.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto
{
    public enum ApplyTo
    {
        All,
        Selected,
        NotSelected
    }

    public enum AutoTagType
    {
        Regular,
        Absorb,
        Append
    }
}
