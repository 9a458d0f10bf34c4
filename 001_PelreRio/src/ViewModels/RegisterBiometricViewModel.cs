/*
 * Offers to register the device's biometric sensor. Initialization reads whether the sensor is
 * face or fingerprint. ScanBiometricCommand prompts once and, on success, records FingerprintSaved
 * and moves on to PIN creation, while DoNotSetBiometricCommand skips straight to home.
 * FingerprintSaved is the same flag PinBlockViewModel checks before offering biometric unlock. On
 * iOS with tracking permission granted, initialization also queues push notification registration
 * on the main thread.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Languages;
using PelreRio.Sandbox;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Forms;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;

namespace PelreRio.ViewModels
{
    public class RegisterBiometricViewModel : BaseViewModel
    {
        readonly IAppSettings _appSettings;
        readonly IUserDialogs _userDialogs;
        AuthenticationType _authenticationType;
        SandboxedCommand _scanBiometricCommand;
        SandboxedCommand _doNotSetBiometricCommand;

        public RegisterBiometricViewModel(ILoggerService loggerService, IAppSettings appSettings, IUserDialogs userDialogs)
            : base(loggerService)
        {
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            ScanBiometricCommand = new SandboxedCommand(ScanBiometric);
            DoNotSetBiometricCommand = new SandboxedCommand(DoNotSetBiometric);
        }

        protected override async Task InitializeAsync()
        {
            // Read once at initialization; ScanBiometric uses it only to choose the word shown in
            // the prompt.
            AuthenticationType = await CrossFingerprint.Current.GetAuthenticationTypeAsync();

            if (DeviceInfo.Platform == DevicePlatform.iOS && _appSettings.TrackingTransparencyStatus == PermissionStatus.Granted)
            {
                _appSettings.IsFromOverlay = true;
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    CrossFirebasePushNotification.Current.RegisterForPushNotifications();
                });
            }
        }

        public AuthenticationType AuthenticationType
        {
            get => _authenticationType;
            private set
            {
                // Setting the same type again raises no change notification.
                if (_authenticationType == value)
                {
                    return;
                }
                _authenticationType = value;
                OnPropertyChanged(nameof(AuthenticationType));
            }
        }

        public SandboxedCommand ScanBiometricCommand
        {
            get => _scanBiometricCommand;
            private set
            {
                if (Equals(_scanBiometricCommand, value))
                {
                    return;
                }

                _scanBiometricCommand = value;
                OnPropertyChanged(nameof(ScanBiometricCommand));
            }
        }

        public SandboxedCommand DoNotSetBiometricCommand
        {
            get => _doNotSetBiometricCommand;
            private set
            {
                if (Equals(_doNotSetBiometricCommand, value))
                {
                    return;
                }

                _doNotSetBiometricCommand = value;
                OnPropertyChanged(nameof(DoNotSetBiometricCommand));
            }
        }

        async Task ScanBiometric()
        {
            _appSettings.IsFromOverlay = true;
            // Any type other than Face, including none, is described as a finger.
            var message = string.Format(AppResources.PleaseEnterYourXIntoTheScanner,
                AuthenticationType == AuthenticationType.Face
                    ? AppResources.Face
                    : AppResources.Finger);

            var authRequest = new AuthenticationRequestConfiguration(AppResources.ApplicationName, message);
            // A single prompt with no retry loop, unlike the unlock flow; the result status alone
            // decides what happens next.
            var result = await CrossFingerprint.Current.AuthenticateAsync(authRequest);

            switch (result.Status)
            {
                case FingerprintAuthenticationResultStatus.Succeeded:
                    // Saved before navigating, so the flag is set even if the navigation to the
                    // PIN creation route with isFromBiometric=true fails.
                    _appSettings.FingerprintSaved = true;
                    await Shell.Current.GoToAsync("/pin_creation?isFromBiometric=true");
                    break;
                // These four statuses share one alert and leave the user on this page to try
                // again; any status not listed here ends the command with no message and no
                // navigation.
                case FingerprintAuthenticationResultStatus.Failed:
                case FingerprintAuthenticationResultStatus.Canceled:
                case FingerprintAuthenticationResultStatus.TooManyAttempts:
                case FingerprintAuthenticationResultStatus.Denied:
                    _userDialogs.Alert(AppResources.ThereWasAnErrorTryingToRegisterYourBiometricFingerprintPleaseTryAgain,
                        AppResources.ErrorReadingBiometricData, AppResources.Accept);
                    break;
            }
        }

        async Task DoNotSetBiometric()
        {
            // Skipping leaves FingerprintSaved untouched and goes to the absolute home route
            // without passing through PIN creation.
            await Shell.Current.GoToAsync($"//home");
        }
    }
}
