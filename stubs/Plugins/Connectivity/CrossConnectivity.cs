// Stand-in for Plugin.Connectivity: connected unless GALNETRO_OFFLINE=1.
using Galnetro.Stubs.Plugins;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public static class CrossConnectivity
    {
        public static bool IsSupported => true;

        public static IConnectivity Current { get; } = new DeviceConnectivity();

        class DeviceConnectivity : IConnectivity
        {
            /// <summary>
            /// Reads the environment on each get and never checks the network.
            /// </summary>
            public bool IsConnected => !DeviceSettings.Offline;
        }
    }
}
