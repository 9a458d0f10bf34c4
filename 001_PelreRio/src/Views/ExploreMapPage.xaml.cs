/*
 * Shows a map of discount locations, built for either a single product or a category, and lets the
 * user tap pins to bring up an info panel. The view model sends pins through MessagingCenter under
 * "GeneratePins". The page adds them to the map on the main thread and then centres the map on the
 * device's last known location. It stops listening while hidden and subscribes again when it
 * reappears. Tapping the map slides the panel away.
 */
#region Usings

using PelreRio.ViewModels.Base;
using PelreRio.ViewModels.Explore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Acr.UserDialogs;
using PelreRio.ViewModels;
using PelreRio.Models.Benefits;
using PelreRio.Extensions;
using PelreRio.Languages;
using PelreRio.Services;

#endregion Usings

namespace PelreRio.Views
{
    public partial class ExploreMapPage : BasePage
    {
        #region Attributes

        /// <summary>
        /// Created by whichever constructor runs and also used as the BindingContext, so bindings
        /// and code-behind share one instance.
        /// </summary>
        private readonly ExploreMapPageViewModel vm;

        #endregion Attributes

        #region Builder

        public ExploreMapPage(DiscountProduct product) : base()
        {
            // The product overload and the categoryId overload differ only in the value handed to
            // the view model.
            vm = new ExploreMapPageViewModel(LoggerService, TypeLocator.Resolve<IOperationsService>(), TypeLocator.Resolve<IUserDialogs>(), product);
            BindingContext = vm;
            vm.Title = "Map";

            RegisterMessages();

            InitializeComponent();
        }

        public ExploreMapPage(int categoryId) : base()
        {
            vm = new ExploreMapPageViewModel(LoggerService, TypeLocator.Resolve<IOperationsService>(), TypeLocator.Resolve<IUserDialogs>(), categoryId);
            BindingContext = vm;
            vm.Title = "Map";


            RegisterMessages();

            InitializeComponent();
        }

        #endregion Builder

        #region Life Cycle

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Dropping the subscription before adding it again leaves a single handler, even when
            // the constructor has already subscribed.
            MessagingCenter.Unsubscribe<ExploreMapPageViewModel, List<Pin>>(this, "GeneratePins");
            RegisterMessages();
        }

        /// <summary>
        /// Unsubscribes while the page is hidden; OnAppearing subscribes again, so the page
        /// keeps getting pins when it is shown again.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ExploreMapPageViewModel, List<Pin>>(this, "GeneratePins");
        }

        private void GeneratePins(List<Pin> Pins)
        {
            // The message may arrive off the UI thread, and map pins must be changed on the main
            // thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Adds the pins to those already on the map rather than replacing them.
                pelreRioMap.Pins.AddRange(Pins);
                SetMapPosition();
            });           
        }

        private async void SetMapPosition()
        {
            Location currentLocation = null;
            // A failed location lookup counts the same as having no location, so both use the
            // fixed fallback coordinates below.
            try
            {
                currentLocation = await Geolocation.GetLastKnownLocationAsync();
            }
            catch (Exception)
            {
                currentLocation = null;
            }
            if (currentLocation == null)
                currentLocation = new Location(-34.603691, -58.381811);

            Position position = new Position(currentLocation.Latitude, currentLocation.Longitude);
               
            // Waits one second, then animates to a 2000 m radius around the chosen position.
            await Task.Delay(1000);
            pelreRioMap.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMeters(2000)), true);
        }

        private async void GoBack_Tapped(object sender, EventArgs e)
        {
            // ".." goes back one level in Shell navigation.
            await Shell.Current.GoToAsync("..");
        }

        #endregion LifeCycle

        #region Private Methods

        private void RegisterMessages()
        {
            MessagingCenter.Subscribe<ExploreMapPageViewModel, List<Pin>>(this, "GeneratePins", (sender, pins) =>
            {
                GeneratePins(pins);
            });
        }

        private async void pelreRioMap_PinClicked(object sender, PinClickedEventArgs e)
        {
            // Pins on local-branch maps open no info panel.
            if (vm.IsLocalBranchMapType)
            {
                return;
            }
            
            vm.SetSelectedPin(e.Pin);

            // The panel starts 500 units down and transparent, then slides up in 300 ms while
            // fading in over 400 ms.
            InfoFrame.TranslationY = 500;
            InfoFrame.Opacity = 0;
            InfoFrame.IsVisible = true;

            await Task.WhenAll(
                    InfoFrame.TranslateTo(0, 0, 300),
                    InfoFrame.FadeTo(1, 400)
                    );
        }

        private async void pelreRioMap_MapClicked(object sender, MapClickedEventArgs e)
        {
            await Task.WhenAll(
                    InfoFrame.TranslateTo(0, 500, 300),
                    InfoFrame.FadeTo(0, 100)
                    );
            // Hidden only after both animations finish; the offset is then cleared, and the next
            // pin click sets it again.
            InfoFrame.IsVisible = false;
            InfoFrame.TranslationY = 0;
        }

        #endregion Private Methods
    }
}
