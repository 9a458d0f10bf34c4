/*
 * Acts as the app's root Shell and as its own binding source. It registers the navigation routes,
 * exposes the flyout header values and menu commands, and chooses the first page from stored
 * settings. The constructor resolves services from TypeLocator, starts a background fetch of the
 * API key, and subscribes to MessagingCenter messages that refresh the header, rebuild the card
 * tab or store a promo code. It then posts InitializeAsync to pick the first page. Logout clears
 * settings and secure storage and replaces MainPage with a new AppShell, so the whole constructor
 * sequence runs again.
 */
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Helpers;
using PelreRio.Languages;
using PelreRio.SecureRepository;
using PelreRio.Sandbox;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels;
using PelreRio.Views;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        /// <summary>
        /// Resolved once in the constructor and shared by the startup routing, the message handlers
        /// and the command methods; the rest of the class assumes they are not null.
        /// </summary>
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private readonly ISecurityService _securityService;
        private readonly INotificationsService _notificationsService;
        private readonly ISecureStorageRepository _secureStorageRepository;

        /// <summary>
        /// Each bindable property below returns early when the new value equals the current one, so
        /// PropertyChanged is raised only on a real change. The string properties compare
        /// ordinally, so a change of case alone counts as a change.
        /// </summary>
        SandboxedCommand inviteFriendsCommand;
        public SandboxedCommand InviteFriendsCommand
        {
            get { return inviteFriendsCommand; }
            private set
            {
                if (object.Equals(inviteFriendsCommand, value))
                    return;

                inviteFriendsCommand = value;
                OnPropertyChanged(nameof(InviteFriendsCommand));
            }
        }

        SandboxedCommand logoutCommand;
        public SandboxedCommand LogoutCommand
        {
            get { return logoutCommand; }
            private set
            {
                if (object.Equals(logoutCommand, value))
                    return;

                logoutCommand = value;
                OnPropertyChanged(nameof(LogoutCommand));
            }
        }

        /// <summary>
        /// Takes the route string as its parameter and passes it straight to OpenMenuItem.
        /// </summary>
        SandboxedCommand<string> openMenuItemCommand;
        public SandboxedCommand<string> OpenMenuItemCommand
        {
            get { return openMenuItemCommand; }
            private set
            {
                if (object.Equals(openMenuItemCommand, value))
                    return;

                openMenuItemCommand = value;
                OnPropertyChanged(nameof(OpenMenuItemCommand));
            }
        }

        /// <summary>
        /// Filled from _appSettings.UserName both at construction and on every LoginCompleted
        /// message.
        /// </summary>
        string displayName;
        public string DisplayName
        {
            get { return displayName; }
            private set
            {
                if (string.Equals(displayName, value, StringComparison.Ordinal))
                    return;

                displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        string profileImage;
        public string ProfileImage
        {
            get { return profileImage; }
            private set
            {
                if (string.Equals(profileImage, value, StringComparison.Ordinal))
                    return;

                profileImage = value;
                OnPropertyChanged(nameof(ProfileImage));
            }
        }

        /// <summary>
        /// Holds the partner name shown in the header, or an empty string when the stored partner
        /// is "PelreRio".
        /// </summary>
        string linkedPartner;
        public string LinkedPartner
        {
            get { return linkedPartner; }
            private set
            {
                if (string.Equals(linkedPartner, value, StringComparison.Ordinal))
                    return;

                linkedPartner = value;
                OnPropertyChanged(nameof(LinkedPartner));
            }
        }

        /// <summary>
        /// Built once by SetVersionLabel at the end of the constructor and not refreshed
        /// afterwards.
        /// </summary>
        string versionNumber;
        public string VersionNumber
        {
            get { return versionNumber; }
            private set
            {
                if (string.Equals(versionNumber, value, StringComparison.Ordinal))
                    return;

                versionNumber = value;
                OnPropertyChanged(nameof(VersionNumber));
            }
        }
        /// <summary>
        /// A fixed value, not read from the build; SetVersionLabel formats it as day/month/year
        /// after the build number.
        /// </summary>
        public DateTime ReleaseDate => new DateTime(2024, 3, 18);

        /// <summary>
        /// Read from _appSettings.IsPinSet only in the constructor; the LoginCompleted handler does
        /// not update it.
        /// </summary>
        bool pinAlreadySet = false;
        public bool PinAlreadySet
        {
            get => pinAlreadySet;
            private set
            {
                if (pinAlreadySet == value)
                    return;
                pinAlreadySet = value;
                OnPropertyChanged(nameof(PinAlreadySet));
            }
        }

        public AppShell()
        {
            InitializeComponent();
            // Keeps shell content inside the iOS safe area so it is not drawn under the notch or
            // the home indicator.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            // Routes are registered before anything can navigate, since GoToAsync on an
            // unregistered relative route fails.
            RegisterRoutes();
            // The shell binds to itself, so the XAML header and menu read the properties and
            // commands declared in this class.
            BindingContext = this;

            _appSettings = TypeLocator.Resolve<IAppSettings>();
            _userDialogs = TypeLocator.Resolve<IUserDialogs>();
            _secureStorageRepository = TypeLocator.Resolve<ISecureStorageRepository>();
            _securityService = TypeLocator.Resolve<ISecurityService>();
            _notificationsService = TypeLocator.Resolve<INotificationsService>();

            // Runs on a thread-pool thread without being awaited, so the constructor and the first
            // navigation do not wait for the API key.
            Task.Run(async () =>
            {
                await GetSecureKey();
            });

            // LoginCompleted may come from a non-UI thread, so the header properties are set
            // through the main thread, where the bindings that read them are updated.
            MessagingCenter.Subscribe<BaseViewModel>(this, "LoginCompleted", (sender) =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayName = _appSettings.UserName;
                    ProfileImage = _appSettings.ProfilePicture;
                    // The partner value "PelreRio" is shown as an empty header line rather than
                    // the name itself. This same mapping is repeated in the constructor below, so
                    // the two must change together.
                    if (_appSettings.LinkedPartner == "PelreRio")
                    {
                        LinkedPartner = "";
                    }
                    else
                    {
                        LinkedPartner = _appSettings.LinkedPartner;
                    }
                });
            });

            // Rebuilds the card tab on the main thread, because changing the shell's Items from
            // another thread is not allowed.
            MessagingCenter.Subscribe<BaseViewModel>(this, "ChangeCardTabRoute", (sender) =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    SetCardTabRoutes();
                });
            });

            // Only stores the code and touches no UI, so it needs no main-thread dispatch.
            MessagingCenter.Subscribe<Application, string>(this, "SetDynamicLinkPromCode", (sender, code) =>
            {
                _appSettings.DynamicLinksPromCode = code;
            });

            // Header values are set after BindingContext, so each assignment raises
            // PropertyChanged and the bound views pick it up.
            DisplayName = _appSettings.UserName;
            ProfileImage = _appSettings.ProfilePicture;
            PinAlreadySet = _appSettings.IsPinSet;

            if (_appSettings.LinkedPartner == "PelreRio")
            {
                LinkedPartner = "";
            }
            else
            {
                LinkedPartner = _appSettings.LinkedPartner;
            }

            // The commands are created after the fields they use are assigned, because their
            // methods read those services when invoked.
            InviteFriendsCommand = new SandboxedCommand(InviteFriends);
            LogoutCommand = new SandboxedCommand(Logout);
            OpenMenuItemCommand = new SandboxedCommand<string>(OpenMenuItem);

            // Started only after routes, BindingContext, services and the initial property values
            // are set, since the navigation it performs depends on all of them; posted, so it runs
            // once the shell is the main page.
            Device.BeginInvokeOnMainThread(() => SandboxedNotifyTask.Create(() => InitializeAsync()));
            // Runs synchronously, before the posted InitializeAsync callback, so the label is
            // filled before the first page is chosen.
            SetVersionLabel();
        }

        /// <summary>
        /// Picks exactly one start route. A first use always goes to the walkthrough, whatever the
        /// login state. PIN or fingerprint only count together with IsLoggedIn: for example,
        /// IsLoggedIn false, IsLoggedInWithApple true and IsPinSet true skips pin_block and goes to
        /// //main. With none of the login flags set it goes to //login.
        /// </summary>
        async Task InitializeAsync()
        {
            if (_appSettings.IsFirstUse)
            {
                await Shell.Current.GoToAsync("walkthrough");
                return;
            }

            if (_appSettings.IsLoggedIn && (_appSettings.IsPinSet || _appSettings.FingerprintSaved))
            {
                await Shell.Current.GoToAsync("pin_block");
            }
            else if (_appSettings.IsLoggedIn || _appSettings.IsLoggedInWithApple)
            {
                // The leading "//" makes the route absolute, so the navigation stack is replaced
                // instead of pushed onto.
                await Shell.Current.GoToAsync("//main");
            }
            else
            {
                await Shell.Current.GoToAsync("//login");
            }
        }

        /// <summary>
        /// Maps each relative route name to a page type, so GoToAsync can push that page from
        /// anywhere; a name has to be registered only once per process.
        /// </summary>
        void RegisterRoutes()
        {
            Routing.RegisterRoute("walkthrough", typeof(WalkthroughPage));
            Routing.RegisterRoute("app_tracking_permission", typeof(AppTrackingPermissionPage));
            Routing.RegisterRoute("main/login", typeof(LoginPage));
            Routing.RegisterRoute("register", typeof(RegisterPage));
            Routing.RegisterRoute("password_recover", typeof(PasswordRecoverPage));
            Routing.RegisterRoute("create_new_password", typeof(CreateNewPasswordPage));
            Routing.RegisterRoute("pin_block", typeof(PinBlockPage));
            Routing.RegisterRoute("pin_creation", typeof(PinCreationPage));
            Routing.RegisterRoute("register_biometric", typeof(RegisterBiometricPage));
            Routing.RegisterRoute("email_confirmation", typeof(EmailConfirmationPage));
            Routing.RegisterRoute("terms-and-conditions", typeof(TermsAndConditionsPage));
            Routing.RegisterRoute("operation_status", typeof(OperationStatusPage));
            Routing.RegisterRoute("onboarding_status", typeof(OnBoardingStatus));

            // OnBoarding flow
            Routing.RegisterRoute("onboarding_documentfront", typeof(OnBoardingDocumentFrontPage));
            Routing.RegisterRoute("onboarding_documentrear", typeof(OnBoardingDocumentRearPage));
            Routing.RegisterRoute("onboarding_documentconfirm", typeof(PictureConfirmationPage));
            Routing.RegisterRoute("onboarding_lifeproof", typeof(OnBoardingLifeProofPage));
            Routing.RegisterRoute("onboarding_cellphone", typeof(OnBoardingCellphonePage));
            Routing.RegisterRoute("onboarding_phoneverification", typeof(OnBoardingPhoneVerificationPage));
            Routing.RegisterRoute("onboarding_userdata", typeof(OnBoardingUserDataPage));
            Routing.RegisterRoute("onboarding_userdatafinish", typeof(OnBoardingFinishPage));
            Routing.RegisterRoute("onboarding_success", typeof(OnBoardingSuccessPage));
            Routing.RegisterRoute("onboarding_rejected", typeof(OnBoardingRejectedPage));
            Routing.RegisterRoute("onboarding_permissions", typeof(OnBoardingRequestPermissionsPage));
            Routing.RegisterRoute("onboarding_camera", typeof(OnBoardingCameraPage));
            Routing.RegisterRoute("onboarding_comercialadvisor", typeof(Views.OnBoarding.ComercialAdvisorPage));

            // Transaction flow - Send or request p2p
            Routing.RegisterRoute("transaction_amount", typeof(TransactionsAmountPage));
            Routing.RegisterRoute("transaction_commission", typeof(TransactionsCommissionPage));
            Routing.RegisterRoute("transaction_success", typeof(TransactionsSuccessPage));
            Routing.RegisterRoute("transaction_receipt", typeof(TransactionsReceiptPage));
            Routing.RegisterRoute("transaction_ask_amount", typeof(TransactionsAskAmountPage));
            Routing.RegisterRoute("transaction_ask_success", typeof(TransactionsAskSuccessPage));

            // Macropayment
            Routing.RegisterRoute("insert_card_payment", typeof(MacroInstertCardForPaymentPage));
            Routing.RegisterRoute("successful_payment", typeof(MacroSuccessPage));
            Routing.RegisterRoute("successful_charge_usd", typeof(NuveiSuccessPage));
            Routing.RegisterRoute("nuvei_form", typeof(NuveiFormPage));

            // Cash In flow - Charge in wallet with cash
            Routing.RegisterRoute("cashin_amount", typeof(CashInAmountPage));
            Routing.RegisterRoute("cashin_status", typeof(CashInStatusPage));

            // Cash In flow - Charge in wallet with card
            Routing.RegisterRoute("cashin_card_amount", typeof(CashInCardAmountPage));
            Routing.RegisterRoute("cashin_commission_status", typeof(CashInCardCommissionPage));
            Routing.RegisterRoute("cashin_card_status", typeof(CashInCardStatusPage));

            // Lost or stolen card flow
            Routing.RegisterRoute("lost_or_stolen_card", typeof(LostOrStolenCardPage));

            Routing.RegisterRoute("movements", typeof(MovementsPage));
            Routing.RegisterRoute("insert_card", typeof(InsertCardPage));
            Routing.RegisterRoute("link_your_card", typeof(LinkYourCardPage));

            Routing.RegisterRoute("create_shipping_order", typeof(CreateShippingOrderPage));
            Routing.RegisterRoute("confirm_shipping_order", typeof(ConfirmShippingOrderPage));
            Routing.RegisterRoute("shipping_order_status", typeof(ShippingOrderStatusPage));
            Routing.RegisterRoute("card_details", typeof(CardDetailsPage));
            Routing.RegisterRoute("requestcard", typeof(RequestCardPage));
            Routing.RegisterRoute("generate_pin", typeof(Views.Card.Pin.GeneratePinPage));

            Routing.RegisterRoute("notifications", typeof(NotificationsPage));
            Routing.RegisterRoute("activity", typeof(ActivityPage));
            Routing.RegisterRoute("pendings_approval", typeof(TransactionsPendingApprovalPage));
            Routing.RegisterRoute("help", typeof(HelpPage));
            Routing.RegisterRoute("profile", typeof(ProfilePage));
            Routing.RegisterRoute("config", typeof(ConfigPage));
            Routing.RegisterRoute("change_password", typeof(ChangePasswordPage));
            Routing.RegisterRoute("create_or_change_pin", typeof(CreateOrChangePinPage));
            Routing.RegisterRoute("explore_map", typeof(ExploreMapPage));

            //Benefits
            Routing.RegisterRoute("benefits", typeof(Views.Benefits.BenefitsCategoryPage));
            Routing.RegisterRoute("benefit_details", typeof(Views.Benefits.BenefitCategoryDetailPage));
            Routing.RegisterRoute("benefit_product", typeof(Views.Benefits.BenefitProductPage));
            Routing.RegisterRoute("benefit_coupon", typeof(Views.Benefits.CouponPage));
            Routing.RegisterRoute("benefit_coupon_list", typeof(Views.Benefits.CouponListPage));
        }

        /// <summary>
        /// Closes the flyout only after navigation finishes, so the menu stays open while the page
        /// loads.
        /// </summary>
        async Task OpenMenuItem(string page)
        {
            await Xamarin.Forms.Shell.Current.GoToAsync(page);
            Shell.Current.FlyoutIsPresented = false;
        }

        /// <summary>
        /// Opens the platform share sheet with the localized invitation title and text and finishes
        /// once the share request returns.
        /// </summary>
        async Task InviteFriends()
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Title = AppResources.DownloadThePelreRioApp,
                Text = AppResources.Invitation_Description
            });
        }

        /// <summary>
        /// Leaves the session untouched if the user cancels the confirmation. The device
        /// unsubscribe reads UserId before ClearSettings runs. After both clean-ups,
        /// App.SetLenguage is called and a new AppShell becomes MainPage, which registers routes
        /// again, reloads the header from the cleared settings and runs InitializeAsync to pick a
        /// start page.
        /// </summary>
        async Task Logout()
        {
            var confirm = await _userDialogs.ConfirmAsync(AppResources.AreYouSureYouWantToExit, "PelreRio", AppResources.Yes, AppResources.No);
            if (!confirm)
            {
                return;
            }

            _userDialogs.ShowLoading();
            await _notificationsService.UnsubscribeDeviceAsync(_appSettings.UserId);
            // Also drops the device from the "pelrerio_marketing" push topic, alongside the
            // per-user unsubscribe above.
            CrossFirebasePushNotification.Current.Unsubscribe("pelrerio_marketing");

            _appSettings.ClearSettings();
            _secureStorageRepository.Cleanup();

            // Clears the persisted application properties, so the new shell does not start from
            // values stored under the old session.
            Application.Current.Properties.Clear();
            App.SetLenguage();
            Application.Current.MainPage = new AppShell();
            _userDialogs.HideLoading();
        }

        /// <summary>
        /// Does nothing when secure storage already holds a non-empty API key. Otherwise it starts
        /// both security-service calls together and waits for both. It then decrypts the string
        /// from GetFreeCoffeeAsync using the key read again from storage after both calls end, and
        /// stores the result as the API key.
        /// </summary>
        async Task GetSecureKey()
        {
            var key = await _secureStorageRepository.GetApiKey();
            if (String.IsNullOrEmpty(key))
            {
                Task<string> freeCoffee = _securityService.GetFreeCoffeeAsync();
                Task freeBeer = _securityService.GetFreeBeerAsync();

                await Task.WhenAll(freeCoffee, freeBeer);

                await _secureStorageRepository.SetApiKey(TypeLocator.Resolve<IEncryptionHelper>().DecryptString(freeCoffee.Result, await _secureStorageRepository.GetApiKey()));
            }
        }

        /// <summary>
        /// For example, with CurrentVersion "1.2" and CurrentBuild "45", the label is the localized
        /// Version text, a space, "1.2(45) ", then ReleaseDate as dd/MM/yyyy.
        /// </summary>
        void SetVersionLabel()
        {
            VersionNumber = AppResources.Version + " " + VersionTracking.CurrentVersion + "(" + VersionTracking.CurrentBuild + ") " + ReleaseDate.ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// Builds one of two tabs: a card-details tab when NewCardId is not empty, otherwise a
        /// request-card tab. The two differ only in route and page type.
        /// </summary>
        void SetCardTabRoutes()
        {
            Tab cardTab = new Tab();
            if (!String.IsNullOrEmpty(_appSettings.NewCardId))
            {
                cardTab = new Tab
                {
                    Icon = "ic_tab_card",
                    Title = AppResources.Card,
                    Items =
                    {
                        new ShellContent
                        {
                            Route = "card_detail_home",
                            ContentTemplate = new DataTemplate(typeof(CardDetailsPage))
                        },                    }
                };

            }
            else
            {
                cardTab = new Tab
                {
                    Title = AppResources.Card,
                    Icon = "ic_tab_card",
                    Items =
                    {
                        new ShellContent
                        {
                            Route = "requestcard_home",
                            ContentTemplate = new DataTemplate(typeof(RequestCardPage))
                        }
                    }
                };
            }
            // Relies on the card tab being at index 4; with fewer than five tabs this throws
            // ArgumentOutOfRangeException. The new tab is appended, so it returns to index 4 only
            // when the bar holds exactly five tabs.
            MainTabedBar.Items.Remove(MainTabedBar.Items[4]);
            MainTabedBar.Items.Add(cardTab);
        }
    }
}
