/*
 * Builds the lost-or-stolen-card page, gives it a view model wired with the logger and with card,
 * dialog and settings services from the type locator, and blocks the hardware back button.
 */
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    public partial class LostOrStolenCardPage : BasePage
    {
        public LostOrStolenCardPage()
        {
            InitializeComponent();
            LostOrStolenCardViewModel viewModel = new LostOrStolenCardViewModel(LoggerService, TypeLocator.Resolve<ICardService>(),
                TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>(), TypeLocator.Resolve<PelreRio.Settings.IAppSettings>());
            this.BindingContext = viewModel;
            viewModel.Title = "LostOrStolenCardPage";
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page stays open.
            return true;
        }
    }
}
