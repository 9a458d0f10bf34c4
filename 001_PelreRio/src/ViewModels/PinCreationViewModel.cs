/*
 * Lets a user choose a PIN or skip it. CreatePinCommand validates the two entered values, stores
 * the PIN in secure storage, marks the PIN as set and goes home. DoNotSetPinCommand goes home
 * without storing anything. Validation messages are kept in the Errors dictionary keyed by
 * property name, so the view can show each one beside its field. On iOS, when tracking permission
 * was granted, initialization also registers for push notifications on the main thread.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Languages;
using PelreRio.Sandbox;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.SecureRepository;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class PinCreationViewModel : BaseViewModel
    {
        readonly ISecureStorageRepository _secureStorageRepository;
        readonly IAppSettings _appSettings;
        readonly IUserDialogs _userDialogs;
        string _pin;
        string _pinConfirmation;
        /// <summary>
        /// Mutated in place by ValidateAll rather than replaced through the setter, so its change
        /// notification is raised explicitly.
        /// </summary>
        Dictionary<string, string> _errors = new Dictionary<string, string>();
        SandboxedCommand _createPinCommand;
        SandboxedCommand _doNotSetPinCommand;

        public PinCreationViewModel(ILoggerService loggerService, ISecureStorageRepository secureStorageRepository,
            IAppSettings appSettings, IUserDialogs userDialogs) : base(loggerService)
        {
            _secureStorageRepository = secureStorageRepository;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            CreatePinCommand = new SandboxedCommand(CreatePin);
            DoNotSetPinCommand = new SandboxedCommand(DoNotSetPin);
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            if (DeviceInfo.Platform == DevicePlatform.iOS && _appSettings.TrackingTransparencyStatus == PermissionStatus.Granted)
            {
                _appSettings.IsFromOverlay = true;
                // Registration is queued to the main thread and not awaited, so InitializeAsync
                // can return before it runs.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    CrossFirebasePushNotification.Current.RegisterForPushNotifications();
                });
            }
        }

        public string Pin
        {
            get => _pin;
            set
            {
                if (string.Equals(_pin, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _pin = value;
                OnPropertyChanged(nameof(Pin));
            }
        }

        public string PinConfirmation
        {
            get => _pinConfirmation;
            set
            {
                if (string.Equals(_pinConfirmation, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _pinConfirmation = value;
                OnPropertyChanged(nameof(PinConfirmation));
            }
        }

        public Dictionary<string, string> Errors
        {
            get => _errors;
            private set
            {
                if (Equals(Errors, value))
                {
                    return;
                }

                _errors = value;
                OnPropertyChanged(nameof(Errors));
            }
        }

        public SandboxedCommand CreatePinCommand
        {
            get => _createPinCommand;
            private set
            {
                if (Equals(_createPinCommand, value))
                {
                    return;
                }

                _createPinCommand = value;
                OnPropertyChanged(nameof(CreatePinCommand));
            }
        }

        public SandboxedCommand DoNotSetPinCommand
        {
            get => _doNotSetPinCommand;
            private set
            {
                if (Equals(_doNotSetPinCommand, value))
                {
                    return;
                }

                _doNotSetPinCommand = value;
                OnPropertyChanged(nameof(DoNotSetPinCommand));
            }
        }

        async Task CreatePin()
        {
            // Reset before validation, so the flag is false even when validation fails and the
            // method returns early.
            _appSettings.IsFromOverlay = false;

            if (!ValidateAll())
            {
                return;
            }

            // The PIN is stored before IsPinSet is flagged; if storing throws, the flag stays
            // unchanged and no navigation happens.
            await _secureStorageRepository.SetPinCode(Pin);

            _appSettings.IsPinSet = true;
            _userDialogs.ShowLoading();

            await Shell.Current.GoToAsync($"//home");

            // The confirmation dialog is queued to the main thread after navigation completes and
            // is not awaited, so CreatePin ends without waiting for the user to close it.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _dialogService.ShowOkDialogAsync(AppResources.ApplicationName, AppResources.PinSetCorrectly);
            });
        }

        async Task DoNotSetPin()
        {
            _userDialogs.ShowLoading();
            await Shell.Current.GoToAsync($"//home");
        }

        bool ValidateAll()
        {
            // Clearing first stops errors from an earlier attempt from lingering and keeps Add
            // from hitting a duplicate key.
            Errors.Clear();

            if (string.IsNullOrEmpty(Pin))
            {
                Errors.Add(nameof(Pin), string.Format(AppResources.TheFieldXIsRequired, "PIN"));
            }

            // A mismatch is only checked when a confirmation exists, so an empty confirmation
            // yields just the required message. Example: Pin "1234" with confirmation "1243" gives
            // one PinsDoNotMatch entry, while an empty Pin with confirmation "12" gives both the
            // Pin-required entry and a mismatch entry.
            if (string.IsNullOrEmpty(PinConfirmation))
            {
                Errors.Add(nameof(PinConfirmation), string.Format(AppResources.TheFieldXIsRequired, AppResources.ConfirmPin));
            }
            else if (Pin != PinConfirmation)
            {
                Errors.Add(nameof(PinConfirmation), AppResources.PinsDoNotMatch);
            }

            // Needed because the dictionary instance does not change, so the Errors setter would
            // never fire.
            OnPropertyChanged(nameof(Errors));
            // Validation passes only when no entry was added above.
            return !Errors.Any();
        }
    }
}
