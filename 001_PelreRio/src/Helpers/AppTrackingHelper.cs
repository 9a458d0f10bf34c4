using System.Threading.Tasks;
using PelreRio.Handlers;
using PelreRio.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.Helpers
{
    /// <summary>
    /// Asks for tracking consent where the platform has it (iOS) and stores the answer, which
    /// chooses the logger. Android has no such consent, so it counts as granted.
    /// </summary>
    public class AppTrackingHelper : IAppTrackingHelper
    {
        private readonly IAppSettings _appSettings;

        public AppTrackingHelper(IAppSettings appSettings)
        {
            _appSettings = appSettings;
        }

        public async Task<bool> InitializeRegistrations()
        {
            var status = PermissionStatus.Granted;
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                var handler = DependencyService.Get<IAppTrackingTransparencyHandler>();
                status = handler == null ? PermissionStatus.Denied : await handler.RequestTrackingPermissionAsync();
            }

            _appSettings.TrackingTransparencyStatus = status;
            return status == PermissionStatus.Granted;
        }
    }
}
