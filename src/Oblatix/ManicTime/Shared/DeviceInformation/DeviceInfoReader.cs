/*
 * Returns the NetBIOS name of the local computer through Environment.MachineName.
 */
using System;

namespace Oblatix.ManicTime.Shared.DeviceInformation
{
    public class DeviceInfoReader : IDeviceInfoReader
    {
        public string GetDeviceName() => Environment.MachineName;
    }
}
