/*
 * Sets up the user-data onboarding page with a new view model, and updates that model's selected
 * country whenever a "countrySelected" message arrives carrying the country as JSON.
 */
using System;
using PelreRio.Models;
using PelreRio.ViewModels.OnBoarding;
using PelreRio.Settings;
using PelreRio.Services;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.ObjectModel;
using Newtonsoft.Json;

namespace PelreRio.Views
{
    public partial class OnBoardingUserDataPage : BasePage
    {
        public OnBoardingUserDataPage()
        {
            InitializeComponent();

            var vm = new OnBoardingUserDataViewModel(LoggerService, TypeLocator.Resolve<IAppSettings>());
            BindingContext = vm;

            vm.Title = nameof(OnBoardingUserDataPage);

            // Only messages sent with a BasePage as sender and a string payload reach this
            // handler.
            MessagingCenter.Subscribe<BasePage, string>(this, "countrySelected", (sender, args) =>
            {
                // Each message replaces the earlier selection with the deserialized country.
                vm.SelectedCountry = JsonConvert.DeserializeObject<Country>(args);
            });
        }
    }
}
