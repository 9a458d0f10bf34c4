/*
 * Sets up the movements screen by loading its XAML, building a view model from the page's logger
 * and services resolved through TypeLocator, binding that view model, naming it, and enabling the
 * iOS safe area.
 */
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microcharts;
using SkiaSharp;
using PelreRio.Models;
using Plugin.Media.Abstractions;
using Plugin.Media;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MovementsPage : BasePage
    {

        public MovementsPage()
        {
            InitializeComponent();
            var viewModel = new MovementsViewModel(LoggerService, TypeLocator.Resolve<ICardService>(),
                TypeLocator.Resolve<IUserDialogs>(), TypeLocator.Resolve<IAppSettings>());
            BindingContext = viewModel;
            // The title is the literal class name "MovementsPage", not a display string.
            viewModel.Title = nameof(MovementsPage);
            SetiOSSafeArea(true);
        }
    }
}
