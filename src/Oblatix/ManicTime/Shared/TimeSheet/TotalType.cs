/*
 * Periods a total can cover, or None, which is the enum's default value, 0.
 */
namespace Oblatix.ManicTime.Shared.TimeSheet
{
    public enum TotalType
    {
        None,
        Day,
        Week,
        Month
    }
}
