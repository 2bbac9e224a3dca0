// Stand-in for Xamarin.Essentials.Permissions: the camera is granted unless GALNETRO_CAMERA=denied.
using System.Threading.Tasks;
using Galnetro.Stubs.Plugins;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(new TPermission().Status);

        // The device has no dialog for this: the user's answer is the setting.
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(new TPermission().Status);

        public abstract class BasePermission
        {
            internal abstract PermissionStatus Status { get; }
        }

        public class Camera : BasePermission
        {
            internal override PermissionStatus Status =>
                DeviceSettings.CameraGranted ? PermissionStatus.Granted : PermissionStatus.Denied;
        }
    }
}
