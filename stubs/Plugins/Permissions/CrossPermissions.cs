// Stand-in for Plugin.Permissions' CrossPermissions: camera granted unless GALNETRO_CAMERA=denied;
// opening the app settings is shown on the device screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galnetro.Stubs.Plugins;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new DevicePermissions();

        class DevicePermissions : IPermissions
        {
            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
                Task.FromResult(StatusOf(permission));

            // The device has no dialog for this: the user's answer is the setting.
            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
                Task.FromResult(permissions.Distinct().ToDictionary(p => p, StatusOf));

            public void OpenAppSettings() => Console.Out.WriteLine("[settings] app settings opened");

            static PermissionStatus StatusOf(Permission permission) =>
                DeviceSettings.CameraGranted ? PermissionStatus.Granted : PermissionStatus.Denied;
        }
    }
}
