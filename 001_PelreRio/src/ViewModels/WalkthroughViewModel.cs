/*
 * Drives the first-use introduction. InitializeAsync fills Items with three cards: the first two
 * each describe two features with icons, and the third is marked as the last card. The view
 * reports the current card through Position, whose setter turns IsContinueVisible on only at the
 * third card. ContinueCommand clears the first-use flag in settings, then routes Android to login
 * and every other platform to the tracking-permission page.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Models;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class WalkthroughViewModel : BaseViewModel
    {
        private readonly IAppSettings _appSettings;

        private ObservableCollection<WalkthroughItem> _items = new ObservableCollection<WalkthroughItem>();
        /// <summary>
        /// Holds the zero-based index of the current card; 2 is the last of the three cards built
        /// in InitializeAsync.
        /// </summary>
        private int position;
        private bool _isContinueVisible;
        private SandboxedCommand _continueCommand;

        public WalkthroughViewModel(ILoggerService loggerService, IAppSettings appSettings) : base(loggerService)
        {
            _appSettings = appSettings;
            ContinueCommand = new SandboxedCommand(Continue);
        }

        protected override Task InitializeAsync()
        {
            // The whole collection is replaced through the private setter, which notifies once,
            // and each call builds a fresh set of three cards.
            Items = new ObservableCollection<WalkthroughItem>
            {
                new WalkthroughItem
                {
                    Title = Languages.AppResources.WalkthroughTitleOne,
                    SubTitle = Languages.AppResources.WkthSubTitleOne,
                    FirstItemTitle = Languages.AppResources.Aeroports,
                    FirstItemSubTitle = Languages.AppResources.Instantly,
                    FirstItemDescription = Languages.AppResources.WkthDescriptionOne,
                    SecondItemTitle = Languages.AppResources.InTheCityofBuenosAiresfromtheapp,
                    SecondItemSubTitle = Languages.AppResources.LessThanTwoHours,
                    SecondItemDescription = Languages.AppResources.WkthDescriptioTwo,
                    SecondItemIcon = "ic_card_deliver",
                    FirstItemIcon = "plane",
                    IsLastCard = false
                },
                new WalkthroughItem
                {
                    Title = Languages.AppResources.WalkthroughTitleTwo,
                    SubTitle = Languages.AppResources.WkthSubTitleTwo,
                    FirstItemTitle = Languages.AppResources.ChargeUSDintoYourAcount,
                    FirstItemSubTitle = Languages.AppResources.NoCommissions,
                    FirstItemDescription = Languages.AppResources.WkthDescriptioThre,
                    SecondItemTitle = Languages.AppResources.ConvertYourUSDToARSOnYourCard,
                    SecondItemSubTitle = Languages.AppResources.MaximizeYourPurchasingPower,
                    SecondItemDescription = Languages.AppResources.WkthDescriptioFour,
                    SecondItemIcon = "intro_card",
                    FirstItemIcon = "plus",
                    IsLastCard = false
                },
                new WalkthroughItem
                {
                    Title = Languages.AppResources.WalkthroughTitleThre,
                    SubTitle = Languages.AppResources.WkthSubTitleThre,
                    IsLastCard = true
                }
            };
            return Task.CompletedTask;
        }

        #region Properties

        public ObservableCollection<WalkthroughItem> Items
        {
            get => _items;
            private set
            {
                // Compares against the current value read through the getter, so assigning the
                // same instance raises nothing.
                if (Equals(Items, value))
                    return;

                _items = value;
                OnPropertyChanged();
            }
        }

        public int Position
        {
            get => position;
            set
            {
                // A changed position is stored first, then IsContinueVisible is recomputed. Moving
                // from 1 to 2 makes it true, and moving from 2 back to 1 makes it false. The
                // literal 2 ties this to the three-card list.
                if (position == value)
                    return;

                SetProperty(ref position, value, "");
                IsContinueVisible = value == 2;
                OnPropertyChanged();
            }
        }

        public bool IsContinueVisible
        {
            get => _isContinueVisible;
            set
            {
                if (_isContinueVisible == value)
                    return;

                _isContinueVisible = value;
                OnPropertyChanged();
            }
        }

        public SandboxedCommand ContinueCommand
        {
            get => _continueCommand;
            private set
            {
                if (Equals(_continueCommand, value))
                {
                    return;
                }

                _continueCommand = value;
                OnPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// The flag is cleared before navigating, so it stays cleared even if navigation fails.
        /// Android goes to the absolute login route, while other platforms go to the relative
        /// tracking-permission route.
        /// </summary>
        private async Task Continue()
        {
            _appSettings.IsFirstUse = false;
            if (DeviceInfo.Platform == DevicePlatform.Android) 
                await Shell.Current.GoToAsync("//login");
            else 
                await Shell.Current.GoToAsync("app_tracking_permission");
        }
    }
}
