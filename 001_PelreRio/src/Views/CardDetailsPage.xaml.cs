/*
 * Builds a card details view model from the base page's logger and services resolved through
 * TypeLocator, binds it as the page's context, and keeps the hardware back button from leaving the
 * page.
 */
using Acr.UserDialogs;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelreRio.Helpers;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardDetailsPage : BasePage
    {
        CardDetailsViewModel vm;
        public CardDetailsPage()
        {
            InitializeComponent();
            vm = new CardDetailsViewModel(LoggerService,
                TypeLocator.Resolve<IBalanceService>(),
                TypeLocator.Resolve<ICardService>(),
                TypeLocator.Resolve<IOnBoardingService>(),
                TypeLocator.Resolve<IAppSettings>(),
                TypeLocator.Resolve<IUserDialogs>());
            // Bindings in the XAML resolve against this view model.
            this.BindingContext = vm;
            vm.Title = nameof(CardDetailsPage);
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the page is not popped.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
