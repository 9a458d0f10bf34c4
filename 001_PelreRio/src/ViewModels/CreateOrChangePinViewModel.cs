/*
 * Runs a PIN lock screen that also creates or changes the PIN. Each time the page appears,
 * `CheckPinCode` reads the app settings to decide whether any lock exists. If a fingerprint is
 * saved and the device supports biometrics, it prompts for biometric authentication, and success
 * unlocks the screen by clearing `HasAnyBlockMethod`. `EnterPin` compares the typed `PinCode` with
 * the stored PIN and counts failures. `CreateOrChangePin` validates the two entry fields, stores
 * the PIN, offers biometric enrollment, then pops the page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Interactions;
using PelreRio.Languages;
using PelreRio.SecureRepository;
using PelreRio.Sandbox;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.ViewModels.Base;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class CreateOrChangePinViewModel : BaseViewModel
    {
        /// <summary>
        /// A fresh `WrongPinAction` is raised here on every wrong PIN so the view can react;
        /// outside code sees it only through `Interaction`.
        /// </summary>
        private readonly Interaction<WrongPinAction> _interaction = new Interaction<WrongPinAction>();
        private readonly IAppSettings _appSettings;
        private readonly ISecureStorageRepository _secureStorageRepository;
        private readonly IUserDialogs _userDialogs;
        private bool _hasFingerprintSaved;
        private bool _hasPinSet;
        /// <summary>
        /// Counts wrong PIN entries for the life of this instance; nothing resets it, not even a
        /// correct PIN.
        /// </summary>
        private int _failedAttempts;
        /// <summary>
        /// Nothing resets this either, so every call to `BiometricAuth` draws on the same budget of
        /// three retries.
        /// </summary>
        private int _failedBiometricAttempts;
        private string _pin;
        private string _pinConfirmation;
        private string _pinCode;
        private string _fakePinCode;
        private bool _hasAnyBlockMethod;
        private bool _isPinSet;
        private System.Collections.Generic.Dictionary<string, string> _errors = new System.Collections.Generic.Dictionary<string, string>();
        private SandboxedCommand _createOrChangePinCommand;
        private SandboxedCommand _goBackCommand;
        private SandboxedCommand _enterPinCommand;

        public CreateOrChangePinViewModel(ILoggerService loggerService, IAppSettings appSettings,
            ISecureStorageRepository secureStorageRepository, IUserDialogs userDialogs) : base(loggerService)
        {
            _appSettings = appSettings;
            _secureStorageRepository = secureStorageRepository;
            _userDialogs = userDialogs;
            CreateOrChangePinCommand = new SandboxedCommand(CreateOrChangePin);
            GoBackCommand = new SandboxedCommand(GoBack);
            EnterPinCommand = new SandboxedCommand(EnterPin);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // The check reruns on every appearance, so settings changed elsewhere are picked up
            // when the page returns.
            LoadTask = SandboxedNotifyTask.Create(CheckPinCode);
        }

        public string Pin
        {
            get => _pin;
            set
            {
                if (string.Equals(_pin, value, StringComparison.Ordinal)) return;
                _pin = value;
                OnPropertyChanged(nameof(Pin));
            }
        }

        public string PinConfirmation
        {
            get => _pinConfirmation;
            set
            {
                if (string.Equals(_pinConfirmation, value, StringComparison.Ordinal)) return;
                _pinConfirmation = value;
                OnPropertyChanged(nameof(PinConfirmation));
            }
        }

        public string PinCode
        {
            get => _pinCode;
            set
            {
                if (string.Equals(_pinCode, value, StringComparison.Ordinal)) return;
                _pinCode = value;
                OnPropertyChanged(nameof(PinCode));
            }
        }

        public string FakePinCode
        {
            get => _fakePinCode;
            set
            {
                if (string.Equals(_fakePinCode, value, StringComparison.Ordinal)) return;
                _fakePinCode = value;
                OnPropertyChanged(nameof(FakePinCode));
            }
        }

        public bool HasAnyBlockMethod
        {
            get => _hasAnyBlockMethod;
            private set
            {
                if (_hasAnyBlockMethod == value) return;
                _hasAnyBlockMethod = value;
                OnPropertyChanged(nameof(HasAnyBlockMethod));
            }
        }

        public IInteraction<WrongPinAction> Interaction => _interaction;

        public bool IsPinSet
        {
            get => _isPinSet;
            set
            {
                if (_isPinSet == value) return;
                _isPinSet = value;
                OnPropertyChanged(nameof(IsPinSet));
            }
        }

        public System.Collections.Generic.Dictionary<string, string> Errors
        {
            get => _errors;
            private set
            {
                if (Equals(Errors, value)) return;
                _errors = value;
                OnPropertyChanged(nameof(Errors));
            }
        }

        public SandboxedCommand CreateOrChangePinCommand
        {
            get => _createOrChangePinCommand;
            private set
            {
                if (Equals(_createOrChangePinCommand, value)) return;
                _createOrChangePinCommand = value;
                OnPropertyChanged(nameof(CreateOrChangePinCommand));
            }
        }

        public SandboxedCommand GoBackCommand
        {
            get => _goBackCommand;
            private set
            {
                if (Equals(_goBackCommand, value)) return;
                _goBackCommand = value;
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }

        public SandboxedCommand EnterPinCommand
        {
            get => _enterPinCommand;
            private set
            {
                if (Equals(_enterPinCommand, value)) return;
                _enterPinCommand = value;
                OnPropertyChanged(nameof(EnterPinCommand));
            }
        }

        private async Task CheckPinCode()
        {
            // `IsPinSet` and `_hasPinSet` hold the same setting: one is bound to the view, the
            // other feeds the lock decision.
            IsPinSet = _appSettings.IsPinSet;
            _hasFingerprintSaved = _appSettings.FingerprintSaved;
            _hasPinSet = _appSettings.IsPinSet;
            
            // The screen starts locked whenever either a PIN or a fingerprint exists; the steps
            // below can only unlock it.
            HasAnyBlockMethod = _hasFingerprintSaved || _hasPinSet;

            if (await CrossFingerprint.Current.IsAvailableAsync() && _hasFingerprintSaved)
            {
                // This flag is set before the prompt and left true here; only a successful
                // enrollment in `CreateOrChangePin` sets it back to false.
                _appSettings.IsFromOverlay = true;
                var result = await BiometricAuth();
                if (result)
                {
                    // A failed or cancelled biometric check leaves the screen locked, so the PIN
                    // must be entered through `EnterPin`.
                    HasAnyBlockMethod = false;
                }
            }
        }

        private async Task<bool> BiometricAuth()
        {
            // A face sensor gets the word "cara"; every other authentication type gets "dedo".
            var authType = await CrossFingerprint.Current.GetAuthenticationTypeAsync() == AuthenticationType.Face
                ? "cara"
                : "dedo";
            var authRequest = new AuthenticationRequestConfiguration("PelreRio",
                $"Por favor ingresá tu {authType} en el scanner.");
            var authResult = await CrossFingerprint.Current.AuthenticateAsync(authRequest);

            // On a fresh instance this gives one prompt plus up to three retries, four in total:
            // the counter goes 0→1, 1→2, 2→3 and then stops. A later call that finds the counter
            // at 3 gets only its first prompt.
            while (authResult.Authenticated == false && _failedBiometricAttempts < 3)
            {
                _failedBiometricAttempts++;
                authResult = await CrossFingerprint.Current.AuthenticateAsync(authRequest);
            }

            return authResult.Authenticated;
        }

        private async Task CreateOrChangePin()
        {
            // Invalid input returns before anything is stored; the reasons are left in `Errors`
            // for the view.
            if (ValidateAll() == false) return;

            // The stored PIN is overwritten whether this is a first PIN or a change.
            await _secureStorageRepository.SetPinCode(Pin);
            if (_appSettings.IsPinSet == false)
            {
                _appSettings.IsPinSet = true;
            }

            // Once the PIN is saved, biometric enrollment is offered. A failure only shows an
            // alert, and the flow still continues to the toast and the pop. Statuses not listed in
            // the switch fall through with no action. `FingerprintSaved` is set only on success.
            if (await CrossFingerprint.Current.IsAvailableAsync())
            {
                _appSettings.IsFromOverlay = true;
                var authType = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
                var authRequest = new AuthenticationRequestConfiguration("PelreRio",
                    $"Por favor ingresa tu {(authType == AuthenticationType.Face ? "cara" : "dedo")} en el scanner.");
                var authResult = await CrossFingerprint.Current.AuthenticateAsync(authRequest);

                switch (authResult.Status)
                {
                    case FingerprintAuthenticationResultStatus.Failed:
                    case FingerprintAuthenticationResultStatus.Canceled:
                    case FingerprintAuthenticationResultStatus.TooManyAttempts:
                    case FingerprintAuthenticationResultStatus.Denied:
                        _userDialogs.Alert(AppResources.BiometricErroDescription,
                            AppResources.ErrorReadingBiometricData, "Aceptar");
                        break;

                    case FingerprintAuthenticationResultStatus.Succeeded:
                        _appSettings.FingerprintSaved = true;
                        _appSettings.IsFromOverlay = false;
                        break;
                }
            }

            // The toast is posted to the main thread because this method may resume on another
            // thread after the awaits.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _userDialogs.Toast("PIN seteado correctamente.", TimeSpan.FromSeconds(2));
            });

            await Shell.Current.Navigation.PopAsync();
        }

        private async Task EnterPin()
        {
            // `PinCode` must hold a value before this runs, since `Equals` is called on it.
            var pinStored = await _secureStorageRepository.GetPinCode();
            if (PinCode.Equals(pinStored) == false)
            {
                var newWrongPinAction = new WrongPinAction();
                _failedAttempts++;
                // Example: the third wrong entry raises the count to 3 and navigates back. The
                // interaction is still raised after the navigation, and so is every later one.
                if (_failedAttempts >= 3)
                {
                    await Shell.Current.GoToAsync("..");
                }
                _interaction.Raise(newWrongPinAction);
            }
            else
            {
                // A correct PIN clears the entry field and unlocks the screen; the failure count
                // is left as it was.
                PinCode = string.Empty;
                HasAnyBlockMethod = false;
            }
        }

        private async Task GoBack() => await Shell.Current.GoToAsync("..");

        /// <summary>
        /// Refills the same dictionary instance each time. Each key is added at most once, and the
        /// else-if keeps the two `PinConfirmation` messages from colliding in `Add`. Example: `Pin`
        /// "" with `PinConfirmation` "1" yields the `Pin` required error plus the mismatch error.
        /// </summary>
        private bool ValidateAll()
        {
            Errors.Clear();

            if (string.IsNullOrEmpty(Pin))
            {
                Errors.Add(nameof(Pin), "El campo PIN es requerido.");
            }

            if (string.IsNullOrEmpty(PinConfirmation))
            {
                Errors.Add(nameof(PinConfirmation), "El campo Confirmar PIN es requerido.");
            }
            else if (Pin != PinConfirmation)
            {
                Errors.Add(nameof(PinConfirmation), "Los PINs no coinciden.");
            }

            // The `Errors` setter never runs, because the dictionary is changed in place. This
            // explicit notification is what makes the view refresh.
            OnPropertyChanged(nameof(Errors));
            return Errors.Any() == false;
        }
    }
}
