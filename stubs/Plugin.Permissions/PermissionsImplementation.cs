// Stand-in for package Plugin.Permissions: the device's permission states, set by the device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    /// <summary>
    /// Every permission is granted until the device sets another status. A request answers with
    /// the status set, as a user who always gives the same answer.
    /// </summary>
    public class PermissionsImplementation : IPermissions
    {
        private static readonly Lazy<PermissionsImplementation> current = new Lazy<PermissionsImplementation>(() => new PermissionsImplementation());

        private readonly Dictionary<Permission, PermissionStatus> statuses = new Dictionary<Permission, PermissionStatus>();

        public static PermissionsImplementation Current => current.Value;

        /// <summary>
        /// Called by OpenAppSettings; the device sets it. Without it no settings screen opens.
        /// </summary>
        public Func<bool> OpenAppSettingsHandler { get; set; }

        public void SetPermissionStatus(Permission permission, PermissionStatus status)
        {
            lock (statuses)
            {
                statuses[permission] = status;
            }
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
            => Task.FromResult(GetStatus(permission));

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            => Task.FromResult(permissions.Distinct().ToDictionary(p => p, GetStatus));

        public bool OpenAppSettings()
            => OpenAppSettingsHandler?.Invoke() ?? false;

        private PermissionStatus GetStatus(Permission permission)
        {
            lock (statuses)
            {
                return statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Granted;
            }
        }
    }
}
