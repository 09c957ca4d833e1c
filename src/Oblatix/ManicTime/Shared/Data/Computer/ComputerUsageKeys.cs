namespace Oblatix.ManicTime.Shared.Data.Computer
{
    /// <summary>
    /// Display names of the computer usage groups.
    /// </summary>
    public static class ComputerUsageKeys
    {
        public const string Active = "Active";
        public const string Away = "Away";
        public const string SessionLocked = "Session locked";
        public const string PowerOff = "Power off";
    }
}
