/*
 * Builds the authorizations screen by loading its XAML, then binding a new view model that gets
 * the page's logger and a card service and dialog service from TypeLocator.
 */
using Acr.UserDialogs;
using PelreRio.Services;
using PelreRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthorizationsPage : BasePage
    {
        public AuthorizationsPage ()
        {
            InitializeComponent ();
            var vm = new AuthorizationsViewModel(LoggerService, TypeLocator.Resolve<ICardService>(), TypeLocator.Resolve<IUserDialogs>());
            BindingContext = vm;
            vm.Title = "AuthorizationsPage";
        }

    }
}
