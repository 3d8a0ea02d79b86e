// Stand-in for package Plugin.Permissions: entry point of the device's permissions.
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static bool IsSupported => true;

        public static IPermissions Current => PermissionsImplementation.Current;
    }
}
