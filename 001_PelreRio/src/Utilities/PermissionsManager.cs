/*
 * Checks and, where the platform allows, requests the location and contacts permissions through
 * Xamarin.Essentials and returns the resulting status. Location asks the user only when it is not
 * yet granted and has not already been denied on iOS. Contacts is checked and requested on every
 * platform except iOS.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PelreRio.Utilities
{
    public class PermissionsManager
    {
        /// <summary>
        /// Check if the location permission was grated, in case of denied, request it and return the permission status.
        /// </summary>
        public static async Task<PermissionStatus> CheckAndRequestLocationPermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            if (status == PermissionStatus.Granted)
                return status;

            // On iOS a denied status is returned as is, and no new request is made.
            if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
                return status;

            // The rationale result is discarded, so this call does not affect which path is taken.
            Permissions.ShouldShowRationale<Permissions.LocationWhenInUse>();

            status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            return status;
        }

        public static async Task<PermissionStatus> CheckAndRequestContactsPermission()
        {
            if (DeviceInfo.Platform != DevicePlatform.iOS)
            {
                var status = await Permissions.CheckStatusAsync<Permissions.ContactsRead>();

                if (status == PermissionStatus.Granted)
                    return status;

                status = await Permissions.RequestAsync<Permissions.ContactsRead>();
                return status;

            }
            // On iOS both the check and the request are skipped and Granted is reported.
            return PermissionStatus.Granted;
        }
    }
}
