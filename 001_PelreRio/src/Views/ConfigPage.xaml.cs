/*
 * Sets up the config page: loads its compiled XAML, then builds a ConfigViewModel from
 * LoggerService and services resolved through TypeLocator, and binds it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelreRio.ViewModels;
using PelreRio.Services;
using PelreRio.Settings;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigPage : BasePage
    {
        public ConfigPage()
        {
            InitializeComponent();

            var viewModel = new ConfigViewModel(LoggerService, TypeLocator.Resolve<INotificationsService>(), TypeLocator.Resolve<IAppSettings>());
            // Bindings declared in the XAML resolve against this view model once it becomes the
            // binding context.
            BindingContext = viewModel;
            viewModel.Title = "ConfigPage";
        }
    }
}
