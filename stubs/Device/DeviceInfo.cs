// Stand-in for the Xam.Plugin.DeviceInfo package, which no registry serves here: only the members this app calls.
using System;
using System.IO;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceInfoImplementation Current { get; } = new DeviceInfoImplementation();
    }

    public class DeviceInfoImplementation
    {
        // The device id: the DEVICE_ID setting, else this machine's id, read on every access.
        public string Id
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("DEVICE_ID");
                if (!string.IsNullOrWhiteSpace(id))
                    return id;
                if (File.Exists("/etc/machine-id"))
                {
                    id = File.ReadAllText("/etc/machine-id").Trim();
                    if (id.Length > 0)
                        return id;
                }
                return Environment.MachineName;
            }
        }
    }
}
