/*
 * Code-behind for a popup page that gives it a view model built from a dialog service and a card
 * service, then loads its compiled XAML.
 */
using Acr.UserDialogs;
using PelreRio.Services;
using PelreRio.ViewModels.PopUps;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromotionalCodePopUpPage : PopupPage
    {
        public PromotionalCodePopUpPage()
        {
            // The view model is set before InitializeComponent, so XAML bindings find their source
            // as soon as the elements are created.
            BindingContext = new PromotionalCodePopUpViewModel(TypeLocator.Resolve<IUserDialogs>(), TypeLocator.Resolve<ICardService>());
            InitializeComponent();
        }
    }
}
