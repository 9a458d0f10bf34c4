/*
 * Shell navigation hands this page a JSON string under the query key "requestNewPassword", which
 * is deserialized onto the view model that the constructor creates and binds.
 */
using PelreRio.Services;
using PelreRio.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [QueryProperty(nameof(RequestNewPassword), "requestNewPassword")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateNewPasswordPage : BasePage
    {
        private readonly CreateNewPasswordViewModel _vm;
        public string RequestNewPassword
        {
            set
            {
                // This relies on the constructor having already assigned _vm, which is always true
                // because property setters run after construction.
                _vm.RequestNewPassword = JsonConvert.DeserializeObject<Models.RequestNewPasswordResponse>(value);
            }
        }

        public CreateNewPasswordPage()
        {
            InitializeComponent();
            _vm = new CreateNewPasswordViewModel(LoggerService, TypeLocator.Resolve<IAuthenticationService>(), TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>());
            BindingContext = _vm;
            _vm.Title = "CreateNewPasswordPage";
        }
    }
}
