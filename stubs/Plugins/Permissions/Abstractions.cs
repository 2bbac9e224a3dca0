// Stand-in for Plugin.Permissions.Abstractions: the permission enums and the plugin's interface.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        /// <summary>
        /// Only Camera here, while the plugin's enum names many permissions.
        /// </summary>
        Camera
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
        void OpenAppSettings();
    }
}
