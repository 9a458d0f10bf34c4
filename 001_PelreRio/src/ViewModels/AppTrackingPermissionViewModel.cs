/*
 * Runs the tracking request from a command, then moves to the login route whatever the answer;
 * IAppTrackingHelper stores the answer itself.
 */
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Helpers;
using PelreRio.Services.Logger;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    /// <summary>
    /// Explains the tracking consent, asks for it, then goes on to the login.
    /// </summary>
    public class AppTrackingPermissionViewModel : BaseViewModel
    {
        private readonly IAppTrackingHelper _appTrackingHelper;

        public AppTrackingPermissionViewModel(ILoggerService loggerService, IAppTrackingHelper appTrackingHelper) : base(loggerService)
        {
            _appTrackingHelper = appTrackingHelper;
            ContinuePermissionsCommand = new SandboxedCommand(ContinuePermissions);
        }

        public SandboxedCommand ContinuePermissionsCommand { get; }

        private async Task ContinuePermissions()
        {
            await _appTrackingHelper.InitializeRegistrations();
            // The "//" prefix makes login an absolute Shell route, which replaces the current
            // navigation stack instead of pushing onto it.
            await Shell.Current.GoToAsync("//login");
        }
    }
}
