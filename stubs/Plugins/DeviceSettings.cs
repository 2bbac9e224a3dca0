// Stand-in helper: the device settings (environment variables) that the plugin stand-ins read.
using System;
using System.IO;

namespace Galnetro.Stubs.Plugins
{
    internal static class DeviceSettings
    {
        // GALNETRO_DATA_DIR, default "galnetro-data" under the current directory; created on first use.
        public static string DataFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("GALNETRO_DATA_DIR");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Directory.GetCurrentDirectory(), "galnetro-data");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static bool CameraGranted =>
            !string.Equals(Environment.GetEnvironmentVariable("GALNETRO_CAMERA"), "denied", StringComparison.OrdinalIgnoreCase);

        public static bool Offline => Environment.GetEnvironmentVariable("GALNETRO_OFFLINE") == "1";
    }
}
