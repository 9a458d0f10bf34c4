using PelreRio.ViewModels.Card;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    public partial class InsertCardPage : BasePage
    {
        private InsertCardViewModel Vm;
        public InsertCardPage()
        {
            InitializeComponent();
            // Centring the anchor makes the Y rotation and scaling pivot around the middle of the
            // card.
            card_image.AnchorX = 0.5;
            card_image.AnchorY = 0.5;

            var vm = new InsertCardViewModel(
                LoggerService,
                TypeLocator.Resolve<Services.ICardService>(),
                TypeLocator.Resolve<Settings.IAppSettings>(),
                TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>()
                );
            BindingContext = vm;
            Vm = vm;
            // Title is the class name, "InsertCardPage".
            Vm.Title = typeof(InsertCardPage).Name;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Vm.RegisterMessages();
        }

        protected override void OnDisappearing()
        {
            // Messages are released whenever the page disappears, not only when it is closed; a
            // page shown again reuses this same view model, which OnAppearing subscribes again.
            Vm.UnSubscribeMessages();
            base.OnDisappearing();
        }
    }
}
