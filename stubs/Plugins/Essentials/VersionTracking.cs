// Stand-in for Xamarin.Essentials.VersionTracking: records each app version launched in the data folder.
using System.IO;
using System.Linq;
using System.Reflection;
using Galnetro.Stubs.Plugins;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        static string Path => System.IO.Path.Combine(DeviceSettings.DataFolder, "version-tracking.txt");

        // True for the whole first run: no launch was recorded before this process tracked its own.
        public static bool IsFirstLaunchEver { get; } = !File.Exists(Path);

        // Makes the first run be read when the class is first used (at Track), not later.
        static VersionTracking()
        {
        }

        public static void Track()
        {
            var version = (Assembly.GetEntryAssembly()?.GetName().Version ?? new System.Version(1, 0)).ToString();
            if (!File.Exists(Path) || !File.ReadAllLines(Path).Contains(version))
                File.AppendAllText(Path, version + "\n");
        }
    }
}
