/*
 * Rounding directions; Nearest is the enum's default value, 0.
 */
namespace Oblatix.ManicTime.Shared.TimeSheet
{
    public enum RoundingOption
    {
        Nearest,
        Up,
        Down
    }
}
