/*
 * Starts up the Xamarin.Forms app. The constructor starts the type locator, resolves the app
 * state, settings and tracking services, registers the dialog service, applies the UI language and
 * then shows the shell. On Android, start-up initializes tracking registrations. On resume, the
 * app opens the PIN lock page when a PIN or fingerprint is set, unless onboarding is in progress
 * or the resume came from an overlay. The chosen language is saved in the application properties
 * so later launches reuse it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Threading;
using Acr.UserDialogs;
using FreshMvvm;
using PelreRio;
using PelreRio.Helpers;
using PelreRio.Languages;
using PelreRio.Services.Dialogs;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        private readonly IAppState _appState;
        private readonly IAppSettings _appSettings;
        private readonly IAppTrackingHelper _appTrackingHelper;
        
        /// <summary>
        /// While this is non-null, OnResume returns early, so a resume within ten seconds of the
        /// last handled one skips the lock check.
        /// </summary>
        private Timer _validationTimer;
        public static bool IsDoingOnBoarding;
       
        public App()
        {
            TypeLocator.Start();

            Xamarin.Essentials.VersionTracking.Track();

            InitializeComponent();


            // These lookups depend on TypeLocator.Start, which runs first in the constructor.
            _appState = TypeLocator.Resolve<IAppState>();
            _appSettings = TypeLocator.Resolve<IAppSettings>();
            _appTrackingHelper = TypeLocator.Resolve<IAppTrackingHelper>();
            FreshIOC.Container.Register<IDialogService, DialogService>();

            _appState.Init();
            // The culture is applied before AppShell is built.
            SetLenguage();

            MainPage = new AppShell();
        }

        protected override async void OnStart()
        {
            // Handle when your app starts
            if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android)
            {
                await _appTrackingHelper.InitializeRegistrations();
            }
        }

        protected override void OnSleep()
        {
            base.OnSleep();
        }

        protected override void OnResume()
        {
            // Handle when your app resumes

            if (IsDoingOnBoarding)
            {
                return;
            }

            if (_validationTimer != null)
            {
                return;
            }

            if(!_appSettings.IsFromOverlay)
            {
                if (_appSettings.IsPinSet || _appSettings.FingerprintSaved)
                {
                    Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.GoToAsync("pin_block");
                    });
                }
            }

            base.OnResume();

            // A due time of 10000 ms with a period of 0 fires the callback once; it disposes the
            // timer and clears the field so the next resume is checked again.
            _validationTimer = new Timer((object state) =>
            {
                _validationTimer.Dispose();
                _validationTimer = null;
            }, null, 10000, 0);


            base.OnResume();

        }
        public enum Languages
        {
            Spanish, English, Portuguese
        }

        public static void SetLenguage()
        {
            CultureInfo ci = CultureInfo.CurrentUICulture;


            // A saved name is mapped to a Languages member name. For example, "Portuguese" selects
            // the first neutral culture whose EnglishName contains "Portuguese".
            if (Current.Properties.ContainsKey("LenguageSelected"))
            {
                string lenguageSelectedString = string.Empty;
                switch (Current.Properties["LenguageSelected"].ToString())
                {
                    case "English":
                        lenguageSelectedString = Languages.English.ToString();
                        break;

                    case "Spanish":
                        lenguageSelectedString = Languages.Spanish.ToString();
                        break;

                    case "Portuguese":
                        lenguageSelectedString = Languages.Portuguese.ToString();
                        break;
                }
                           
                // First throws if no neutral culture's EnglishName contains the text.
                ci = CultureInfo.GetCultures(CultureTypes.NeutralCultures).ToList().First(element => element.EnglishName.Contains(lenguageSelectedString));
            }
            else
            {
                // If Lenguage not saved 
                if (!IsSoportedLanguage(ci.EnglishName))
                {
                    // Some language not soportated
                    ci = CultureInfo.GetCultures(CultureTypes.NeutralCultures).ToList().First(element => element.EnglishName.Contains(Languages.English.ToString()));
                }
            }
           
            // The thread, the localization helper and AppResources all get the same culture, so
            // every resource lookup agrees.
            Thread.CurrentThread.CurrentUICulture = ci;

            LocalizationResourceManagerHelper.Instance.SetCulture(ci);
            AppResources.Culture = ci;

            // The stored value is trimmed so it matches the switch cases on the next launch. For
            // example, "English (United States)" becomes "English".
            string lenguageEnglishString = GetLAnguageEnglishString(ci.EnglishName);

            Current.Properties["LenguageSelected"] = lenguageEnglishString;
            // The save is started without being awaited, so the method returns before it finishes.
            Current.SavePropertiesAsync();
        }

        static bool IsSoportedLanguage(string language)
        {
            // This is a substring test, so any culture whose English name contains Spanish,
            // English or Portuguese counts as supported.
            return Enum.GetValues(typeof(Languages)).Cast<Languages>().ToList().Any(lang => language.Contains(lang.ToString()));
        }

        static string GetLAnguageEnglishString(string language)
        {

            // Names without a parenthesised region are returned unchanged.
            if(language.Contains("("))
            {
                return language.Split('(')[0].Trim();
            }
            else
            {
                return language;
            }
        }

    }
}
