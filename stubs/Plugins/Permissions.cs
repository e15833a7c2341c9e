// Stand-in for the Plugin.Permissions package: runtime permissions; the phone grants what the app asks for.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Storage }
    public enum PermissionStatus { Unknown, Granted }

    public class PermissionsImplementation
    {
        readonly Dictionary<Permission, PermissionStatus> granted = new Dictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(granted.TryGetValue(permission, out var s) ? s : PermissionStatus.Unknown);

        /// <summary>
        /// This stub grants every requested permission at once; the real plugin asks the system,
        /// and the user may deny.
        /// </summary>
        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var p in permissions)
                results[p] = granted[p] = PermissionStatus.Granted;
            return Task.FromResult(results);
        }
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }
}
