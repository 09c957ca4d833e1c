namespace Oblatix.ManicTime.Shared.DeviceInformation
{
    public interface IDeviceInfoReader
    {
        /// <summary>
        /// The name of the machine the client runs on.
        /// </summary>
        string GetDeviceName();
    }
}
