// Stand-in for package Plugin.Permissions: the permissions contract the app calls.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);

        /// <summary>
        /// Opens the system's settings screen of the app; false when it could not.
        /// </summary>
        bool OpenAppSettings();
    }

    public enum Permission
    {
        Contacts,
        Microphone
    }

    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }
}
