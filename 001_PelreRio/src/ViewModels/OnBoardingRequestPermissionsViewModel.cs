/*
 * Gates the onboarding capture screens behind camera and storage permissions. The nextScreen query
 * parameter names where to go next, and RequestPermissionsCommand checks or requests the
 * permissions. Only when access is granted and the device can take photos does it navigate to the
 * front, back or selfie capture route. A refused permission leads to a confirmation that either
 * opens the app's system settings or returns home, and a missing camera produces an alert.
 */
using System.Threading.Tasks;
using System.Web;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Handlers;
using PelreRio.Languages;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Plugin.Media;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class OnBoardingRequestPermissionsViewModel : BaseViewModel, IQueryAttributable
    {
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private string _nextScreen;

        public OnBoardingRequestPermissionsViewModel(
            ILoggerService loggerService,
            IAppSettings appSettings,
            IUserDialogs userDialogs) : base(loggerService)
        {
            _appSettings = appSettings;
            _userDialogs = userDialogs;

            RequestPermissionsCommand = new SandboxedCommand(RequestPermissions);
        }

        public void ApplyQueryAttributes(System.Collections.Generic.IDictionary<string, string> query)
        {
            // The key must be present; RequestPermissions compares the value against DocFront,
            // DocRear and LifeProof.
            _nextScreen = HttpUtility.UrlDecode(query["nextScreen"]);
        }

        private SandboxedCommand _requestPermissionsCommand;
        public SandboxedCommand RequestPermissionsCommand
        {
            get
            {
                return _requestPermissionsCommand;
            }
            private set
            {
                if (Equals(_requestPermissionsCommand, value))
                {
                    return;
                }
                _requestPermissionsCommand = value;
                OnPropertyChanged();
            }
        }

        private async Task RequestPermissions()
        {
            // Set on every invocation, before any prompt or navigation, whatever the outcome.
            _appSettings.IsFromOverlay = true;
            var permission = await CheckCameraPermission();

            // The permission check runs first, so system permission prompts may appear even on a
            // device that turns out to have no camera.
            if (!permission || !CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                if (!permission)
                {
                    // The settings app name and the button label differ by platform, so the
                    // message points to the right place on Android and on iOS.
                    string nameSettingsApp = DeviceInfo.Platform == DevicePlatform.Android ? "Ajustes de tu telefono." : "Configuración de tu iPhone";
                    var message = string.Format(AppResources.InOrderToContinueTheProcessWeNeedYouToEnableTheCameraPermissionFor, nameSettingsApp);
                    string nameSettingsAppOkOption = DeviceInfo.Platform == DevicePlatform.Android ? "Ajustes" : "Configuración";
                    var confirmConfig = new ConfirmConfig()
                        .SetTitle(AppResources.CameraPermissionNotAvailable)
                        .SetMessage(message)
                        .SetOkText("Abrir " + nameSettingsAppOkOption)
                        .SetCancelText("Ahora no");

                    var result = await _userDialogs.ConfirmAsync(confirmConfig);

                    // Cancelling sends the user to the home route; the triple slash makes it an
                    // absolute route.
                    if (!result)
                    {
                        await Shell.Current.GoToAsync("///home");
                        return;
                    }

                    // After opening settings the method returns, so no navigation happens while
                    // the permission is still missing.
                    var appSetting = DependencyService.Get<IAppSettingsHandler>();
                    appSetting.OpenAppSettings();
                    return;
                }
                else
                {
                    // Reached only when permission is granted but the camera is unavailable or
                    // photo capture is unsupported.
                    await _userDialogs.AlertAsync(AppResources.WeAreSorryButTheCameraIsNotAvailable, AppResources.CameraNotAvailable, AppResources.Accept);
                    return;
                }
            }

            // Any other value, including null, matches no case, and the command ends without
            // navigating.
            switch (_nextScreen)
            {
                case "DocFront":
                    await Shell.Current.GoToAsync("/onboarding_documentfront");
                    break;
                case "DocRear":
                    await Shell.Current.GoToAsync("/onboarding_documentrear");
                    break;
                case "LifeProof":
                    await Shell.Current.GoToAsync("/onboarding_lifeproof");
                    break;
            }
        }

        private async Task<bool> CheckCameraPermission()
        {
            var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
            var storageWriteStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            var storageReadStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            // If any of the three is not granted, all three are requested again, including those
            // already granted.
            if (cameraStatus != PermissionStatus.Granted || storageWriteStatus != PermissionStatus.Granted || storageReadStatus != PermissionStatus.Granted)
            {
                cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();
                storageWriteStatus = await Permissions.RequestAsync<Permissions.StorageWrite>();
                storageReadStatus = await Permissions.RequestAsync<Permissions.StorageRead>();
            }

            // On Android with major version 13 or higher, only the camera result counts and the
            // storage results are ignored; elsewhere all three must be granted. For example,
            // camera granted with storage denied gives true on Android 13 and false on Android 12.
            if( DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 13)
            {
                return cameraStatus == PermissionStatus.Granted;
            }
            return cameraStatus == PermissionStatus.Granted
                   && storageWriteStatus == PermissionStatus.Granted
                   && storageReadStatus == PermissionStatus.Granted;
        }
    }
}
