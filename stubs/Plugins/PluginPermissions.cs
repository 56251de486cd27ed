// Stands in for the Plugin.Permissions package (CrossPermissions, Permission, PermissionStatus): the phone's
// permission state, kept while the app runs. A permission is Denied until the app requests it; the user of
// the stand-in phone grants every request.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        readonly HashSet<Permission> granted = new HashSet<Permission>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (granted)
            {
                return Task.FromResult(granted.Contains(permission) ? PermissionStatus.Granted : PermissionStatus.Denied);
            }
        }

        // Android shows a rationale only after the user has refused once; the stand-in user never refuses.
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return Task.FromResult(false);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            lock (granted)
            {
                foreach (var permission in permissions)
                {
                    granted.Add(permission);
                    results[permission] = PermissionStatus.Granted;
                }
            }
            return Task.FromResult(results);
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        Photos,
        Storage
    }

    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }
}
