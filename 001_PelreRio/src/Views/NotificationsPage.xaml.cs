/*
 * Builds the notifications screen by resolving its services from TypeLocator, passing them to a
 * NotificationsViewModel and making that view model the page's BindingContext.
 */
using PelreRio.Repositories;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace PelreRio.Views
{
    public partial class NotificationsPage : BasePage
    {
        public NotificationsPage()
        {
            InitializeComponent();

            var viewModel = new NotificationsViewModel(
                LoggerService,
                TypeLocator.Resolve <INotificationsService >(),
                TypeLocator.Resolve <INotificationsRepository>(),
                TypeLocator.Resolve <IAppSettings>(),
                TypeLocator.Resolve <IUserDialogs>());

            BindingContext = viewModel;
            // The title becomes the literal class name "NotificationsPage", and it is set on the
            // view model rather than on the page itself.
            viewModel.Title = nameof(NotificationsPage);
        }
    }
}
