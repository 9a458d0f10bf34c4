/*
 * Builds the password recovery page, binding it to a view model that receives the page's logger
 * and the authentication and dialog services resolved through TypeLocator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using FFImageLoading.Forms;


using PelreRio.Views;
using PelreRio.ViewModels;
using PelreRio.Services;
using PelreRio.Languages;
using Acr.UserDialogs;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordRecoverPage : BasePage
    {
        public PasswordRecoverPage()
        {
            InitializeComponent();
            // Title comes from nameof, so it always equals the class name "PasswordRecoverPage".
            BindingContext = new PasswordRecoverViewModel(LoggerService, TypeLocator.Resolve<IAuthenticationService>(), TypeLocator.Resolve<IUserDialogs>())
            {
                Title = nameof(PasswordRecoverPage)
            };
        }
    }
}
