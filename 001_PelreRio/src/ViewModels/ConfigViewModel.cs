/*
 * Backs the settings screen: it reads the stored notification flags from IAppSettings and the
 * chosen language from Application.Current.Properties when built, then lets commands change them.
 * InitializeAsync sets NotificationsEnabled from whether Firebase returns a push token. The
 * general switch subscribes or unsubscribes the device through INotificationsService, and the
 * marketing switch subscribes or unsubscribes a Firebase topic. Each writes its flag back to
 * IAppSettings only after that step, so a call that throws leaves the stored flag unchanged. The
 * PIN, password and back commands are Shell navigations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    /// <summary>
    /// Settings: the two notification switches, the links to the PIN and password screens and the
    /// app language.
    /// </summary>
    public class ConfigViewModel : BaseViewModel
    {
        /// <summary>
        /// Firebase topic name used by both the subscribe and the unsubscribe call of the marketing
        /// switch; the two must match for unsubscribing to undo subscribing.
        /// </summary>
        private const string MarketingTopic = "pelrerio_marketing";

        private readonly INotificationsService _notificationsService;
        private readonly IAppSettings _appSettings;

        private bool generalNotificationsActive;
        private bool newsAndPromotionsNotificationsActive;
        private bool notificationsEnabled;
        private string selectedLanguage;
        private Dictionary<string, string> errors = new Dictionary<string, string>();

        public ConfigViewModel(ILoggerService loggerService, INotificationsService notificationsService, IAppSettings appSettings) : base(loggerService)
        {
            _notificationsService = notificationsService;
            _appSettings = appSettings;

            // Fields are assigned directly rather than through the properties, so nothing raises
            // change notifications or side effects while the object is still being built.
            generalNotificationsActive = _appSettings.IsGeneralNotificationsActive;
            newsAndPromotionsNotificationsActive = _appSettings.IsNewsAndPromotionsNotificationsActive;
            // Enum.GetNames returns the names ordered by their underlying values, so the language
            // list follows that order.
            Languages = Enum.GetNames(typeof(App.Languages)).ToList();
            // Null when no language has been stored yet; assigning the field instead of
            // SelectedLanguage avoids rewriting the stored key and calling App.SetLenguage at
            // start-up.
            selectedLanguage = Application.Current.Properties.ContainsKey("LenguageSelected")
                ? Application.Current.Properties["LenguageSelected"].ToString()
                : null;

            SwitchGeneralNotificationsCommand = new SandboxedCommand<bool>(SwitchGeneralNotifications);
            SwitchNewsAndPromotionsNotificationsCommand = new SandboxedCommand<bool>(SwitchNewsAndPromotionsNotifications);
            CreateOrChangePinCommand = new SandboxedCommand(CreateOrChangePin);
            ChangePasswordCommand = new SandboxedCommand(ChangePassword);
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        /// <summary>
        /// A null or empty token leaves NotificationsEnabled false.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            // The switches can be used only once the device has a push token.
            NotificationsEnabled = !string.IsNullOrEmpty(await CrossFirebasePushNotification.Current.GetTokenAsync());
        }

        #region -- Public properties --
        public bool GeneralNotificationsActive
        {
            get => generalNotificationsActive;
            set => SetProperty(ref generalNotificationsActive, value);
        }

        public bool NewsAndPromotionsNotificationsActive
        {
            get => newsAndPromotionsNotificationsActive;
            set => SetProperty(ref newsAndPromotionsNotificationsActive, value);
        }

        public bool NotificationsEnabled
        {
            get => notificationsEnabled;
            private set => SetProperty(ref notificationsEnabled, value);
        }

        /// <summary>
        /// Read from settings on every get, with no change notification of its own.
        /// </summary>
        public bool IsFromSocialNetwork => _appSettings.IsFromSocialNetwork;

        public List<string> Languages { get; }

        public string SelectedLanguage
        {
            get => selectedLanguage;
            set
            {
                // Stops when SetProperty returns false for an unchanged value, so re-selecting the
                // same language does nothing; a null or empty value is still kept in the field but
                // never written to Properties.
                if (!SetProperty(ref selectedLanguage, value) || string.IsNullOrEmpty(value))
                {
                    return;
                }

                // Stored under the same key the constructor reads back, and only then is
                // App.SetLenguage called.
                Application.Current.Properties["LenguageSelected"] = value;
                App.SetLenguage();
            }
        }

        public Dictionary<string, string> Errors
        {
            get => errors;
            private set => SetProperty(ref errors, value);
        }

        public SandboxedCommand<bool> SwitchGeneralNotificationsCommand { get; }

        public SandboxedCommand<bool> SwitchNewsAndPromotionsNotificationsCommand { get; }

        public SandboxedCommand CreateOrChangePinCommand { get; }

        public SandboxedCommand ChangePasswordCommand { get; }

        public SandboxedCommand GoBackCommand { get; }
        #endregion

        #region --- Private helpers ---
        /// <summary>
        /// Changes only the stored settings; the generalNotificationsActive field read at
        /// construction is not touched here.
        /// </summary>
        private async Task SwitchGeneralNotifications(bool isActive)
        {
            // The switch also raises Toggled when its binding sets the stored value.
            if (_appSettings.IsGeneralNotificationsActive == isActive)
            {
                return;
            }

            if (isActive)
            {
                // The token is fetched again at subscribe time instead of reusing the one checked
                // in InitializeAsync; IsAndroid is true only on Android and false on every other
                // platform.
                var request = new SubscribeRequest
                {
                    UserId = _appSettings.UserId,
                    RegistrationToken = await CrossFirebasePushNotification.Current.GetTokenAsync(),
                    IsAndroid = DeviceInfo.Platform == DevicePlatform.Android
                };

                await _notificationsService.SubscribeDeviceAsync(request);
            }
            else
            {
                await _notificationsService.UnsubscribeDeviceAsync(_appSettings.UserId);
            }

            // Both flags get the same value, and only after the service call has completed without
            // throwing.
            _appSettings.SubscribedToNotifications = isActive;
            _appSettings.IsGeneralNotificationsActive = isActive;
        }

        /// <summary>
        /// Runs synchronously and returns a completed task to fit the Task-returning delegate the
        /// command is built from; like the general switch, it returns early when the stored flag
        /// already equals the requested one.
        /// </summary>
        private Task SwitchNewsAndPromotionsNotifications(bool isActive)
        {
            if (_appSettings.IsNewsAndPromotionsNotificationsActive == isActive)
            {
                return Task.CompletedTask;
            }

            if (isActive)
            {
                CrossFirebasePushNotification.Current.Subscribe(MarketingTopic);
            }
            else
            {
                CrossFirebasePushNotification.Current.Unsubscribe(MarketingTopic);
            }

            _appSettings.IsNewsAndPromotionsNotificationsActive = isActive;
            return Task.CompletedTask;
        }

        private async Task CreateOrChangePin()
        {
            await Shell.Current.GoToAsync("create_or_change_pin");
        }

        private async Task ChangePassword()
        {
            await Shell.Current.GoToAsync("change_password");
        }

        private async Task GoBack()
        {
            // ".." goes back one level in the Shell navigation stack.
            await Shell.Current.GoToAsync("..");
        }
        #endregion
    }
}
