/*
 * Builds a GeneratePinViewModel from services resolved through TypeLocator, the page's logger and
 * CheckImage, makes it the binding context and sets its title.
 */
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels.Card.Pin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace PelreRio.Views.Card.Pin
{
    public partial class GeneratePinPage : BasePage
    {
        GeneratePinViewModel Vm;

        public GeneratePinPage()
        {
            InitializeComponent();

            var vm = new GeneratePinViewModel(LoggerService,TypeLocator.Resolve<ICardService>(),TypeLocator.Resolve<IAppSettings>(),TypeLocator.Resolve<IUserDialogs>(), CheckImage);

            BindingContext = vm;
            // Keeps a typed reference to the same instance used as BindingContext, so it can be
            // used without casting.
            Vm = vm;

            Vm.Title = "GeneratePinPage";
        }
    }
}
