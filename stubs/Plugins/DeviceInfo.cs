// Stand-in for the Xam.Plugin.DeviceInfo package (not served here): CrossDeviceInfo.Current.Model
// and .Version, read from this machine.
using System;

namespace Plugin.DeviceInfo
{
    public class CrossDeviceInfo
    {
        public static CrossDeviceInfo Current { get; } = new CrossDeviceInfo();

        public string Model => Environment.MachineName;

        public string Version => Environment.OSVersion.VersionString;
    }
}
