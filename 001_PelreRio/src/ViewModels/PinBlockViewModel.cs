/*
 * Guards the app behind a PIN or biometric unlock each time the page appears. The stored PIN is
 * loaded from secure storage, biometrics are tried first when the device supports them and a
 * fingerprint was registered, and success sends the user to the home route. Manual entry goes
 * through EnterPinCommand, which compares against the loaded PIN and, after repeated failures,
 * raises a WrongPinAction flagged for logout through Interaction. LogoutCommand clears settings
 * and returns to login. Failure counters and the masked entry live only while the page is shown
 * and are reset when it disappears.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Interactions;
using PelreRio.Sandbox;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.SecureRepository;
using PelreRio.ViewModels.Base;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class PinBlockViewModel : BaseViewModel
    {
        readonly IAuthenticationService _authenticationService;
        readonly IAppSettings _appSettings;
        readonly ISecureStorageRepository _secureStorageRepository;
        readonly IUserDialogs _userDialogs;
        string _pin;
        string _pinCode;
        string _fakePinCode;
        /// <summary>
        /// Counts wrong manual entries since the page last appeared; reset to zero in
        /// OnDisappearing.
        /// </summary>
        int _failedAttempts;
        /// <summary>
        /// Counts biometric retries within one appearance; reset to zero in OnDisappearing.
        /// </summary>
        int _failedBiometricAttempts;
        readonly Interaction<WrongPinAction> _interaction = new Interaction<WrongPinAction>();
        SandboxedCommand _enterPinCommand;
        SandboxedCommand _logoutCommand;

        public PinBlockViewModel(ILoggerService loggerService, IAuthenticationService authenticationService, IAppSettings appSettings,
            ISecureStorageRepository secureStorageRepository, IUserDialogs userDialogs) : base(loggerService)
        {
            _authenticationService = authenticationService;
            _appSettings = appSettings;
            _secureStorageRepository = secureStorageRepository;
            _userDialogs = userDialogs;

            EnterPinCommand = new SandboxedCommand(EnterPin);
            LogoutCommand = new SandboxedCommand(Logout);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Runs the PIN load and biometric prompt as a task on every appearance, so _pin is
            // reloaded each time the page shows.
            LoadTask = SandboxedNotifyTask.Create(() => CheckPinCode());
        }


        public override void OnDisappearing()
        {
            _failedBiometricAttempts = 0;
            _failedAttempts = 0;
            FakePinCode = string.Empty;
            base.OnDisappearing();
        }

        public string PinCode
        {
            get => _pinCode;
            set
            {
                if (string.Equals(_pinCode, value, StringComparison.Ordinal))
                {
                    return;
                }
                _pinCode = value;
                OnPropertyChanged(nameof(PinCode));
            }
        }

        public string FakePinCode
        {
            get => _fakePinCode;
            set
            {
                if (string.Equals(_fakePinCode, value, StringComparison.Ordinal))
                {
                    return;
                }
                _fakePinCode = value;
                OnPropertyChanged(nameof(FakePinCode));
            }
        }

        public IInteraction<WrongPinAction> Interaction => _interaction;

        public SandboxedCommand EnterPinCommand
        {
            get => _enterPinCommand;
            private set
            {
                if (Equals(_enterPinCommand, value))
                {
                    return;
                }
                _enterPinCommand = value;
                OnPropertyChanged(nameof(EnterPinCommand));
            }
        }

        public SandboxedCommand LogoutCommand
        {
            get => _logoutCommand;
            private set
            {
                if (Equals(_logoutCommand, value))
                {
                    return;
                }
                _logoutCommand = value;
                OnPropertyChanged(nameof(LogoutCommand));
            }
        }

        async Task CheckPinCode()
        {
            _appSettings.IsFromOverlay = true;
            // EnterPin compares the typed value against this field, so it must be loaded before a
            // manual entry can succeed.
            _pin = await _secureStorageRepository.GetPinCode();

            // Without biometric hardware or a saved fingerprint the method ends here, and the user
            // has to type the PIN.
            if (await CrossFingerprint.Current.IsAvailableAsync() && _appSettings.FingerprintSaved)
            {
                if (await BiometricAuth())
                {
                    _userDialogs.ShowLoading();
                    // The navigation stack is popped to its root before switching to the absolute
                    // home route; a correct manual PIN follows the same sequence.
                    await Shell.Current.Navigation.PopToRootAsync(false);
                    await Shell.Current.GoToAsync($"///home");
                    _userDialogs.HideLoading();
                }
            }
        }

        async Task EnterPin()
        {
            // PinCode is null until the user types and is then compared as an empty entry.
            // Comparison is ordinal and case-sensitive.
            if (!(PinCode ?? string.Empty).Equals(_pin))
            {
                var interaction = new WrongPinAction();
                _failedAttempts++;
                // Example: the first two wrong entries raise a plain WrongPinAction, and the third
                // and every later one, until the page disappears, raise one with Logout set.
                if (_failedAttempts >= 3)
                {
                    interaction = new WrongPinAction
                    {
                        Logout = true
                    };
                }
                // This method does not call Logout itself; the Logout flag is only passed to
                // whatever handles the interaction.
                _interaction.Raise(interaction);
                return;
            }
            // Clearing the entry on success keeps the typed PIN from remaining in the bound
            // property.
            PinCode = string.Empty;
            await Shell.Current.Navigation.PopToRootAsync(false);
            await Shell.Current.GoToAsync($"///home");
        }

        async Task<bool> BiometricAuth()
        {
            var authType = await CrossFingerprint.Current.GetAuthenticationTypeAsync() ==
                           AuthenticationType.Face
                ? "cara"
                : "dedo";

            var authRequest = new AuthenticationRequestConfiguration("PelreRio", $"Por favor ingresá tu {authType} en el scanner.");
            var result = await CrossFingerprint.Current.AuthenticateAsync(authRequest);
            // Example: if every scan fails, the user gets one initial prompt plus three retries
            // while the counter climbs from 0 to 3, and then the method returns false.
            while (!result.Authenticated && _failedBiometricAttempts < 3)
            { 
                _failedBiometricAttempts++;
                result = await CrossFingerprint.Current.AuthenticateAsync(authRequest);
            }
            return result.Authenticated;
        }

        async Task Logout()
        {
            var config = new ToastConfig("Demasiados intentos fallidos. Cerrando sesión...")
            {
                BackgroundColor = Color.Red,
                MessageTextColor = Color.White,
                Duration = TimeSpan.FromSeconds(2),
                Position = ToastPosition.Top
            };

            _userDialogs.Toast(config);
            _userDialogs.ShowLoading();
            // Local settings are cleared before leaving, then the stack is emptied and the login
            // route opened; this method does not touch the PIN in secure storage.
            _appSettings.ClearSettings();
            await Shell.Current.Navigation.PopToRootAsync(false);
            await Shell.Current.GoToAsync("///main/login");
            _userDialogs.HideLoading();
        }
    }
}
