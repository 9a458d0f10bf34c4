// Device stand-in for Xamarin.Essentials: Permissions answer from StandIn.PermissionStatuses (default Granted); each
// request is logged, as the device would show its permission dialog.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Every platform permission here answers from StandIn, not the operating system, and a request
    /// shows nothing and never changes the status it reports.
    /// </summary>
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().ShouldShowRationale();

        public abstract class BasePermission
        {
            public BasePermission()
            {
            }

            public abstract Task<PermissionStatus> CheckStatusAsync();

            public abstract Task<PermissionStatus> RequestAsync();

            public abstract void EnsureDeclared();

            public abstract bool ShouldShowRationale();
        }

        public class BasePlatformPermission : BasePermission
        {
            PermissionStatus Status =>
                StandIn.PermissionStatuses.TryGetValue(GetType(), out var status) ? status : StandIn.DefaultPermissionStatus;

            public override Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(Status);

            public override Task<PermissionStatus> RequestAsync()
            {
                var status = Status;
                StandIn.Record($"permission: {GetType().Name} requested, {status}");
                return Task.FromResult(status);
            }

            /// <summary>
            /// This is empty here, whereas the package throws when the app does not declare the
            /// permission.
            /// </summary>
            public override void EnsureDeclared()
            {
            }

            public override bool ShouldShowRationale() => Status == PermissionStatus.Denied;
        }

        public class Camera : BasePlatformPermission
        {
        }

        public class ContactsRead : BasePlatformPermission
        {
        }

        public class ContactsWrite : BasePlatformPermission
        {
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
        }

        public class LocationAlways : BasePlatformPermission
        {
        }

        public class Photos : BasePlatformPermission
        {
        }

        public class StorageRead : BasePlatformPermission
        {
        }

        public class StorageWrite : BasePlatformPermission
        {
        }
    }
}
