/*
 * Loads the entry page layout and binds it to a new view model made with the inherited logger.
 */
using PelreRio.ViewModels;
using PelreRio.ViewModels.OnBoarding;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InitialFlowEntryPage : BasePage
    {
        public InitialFlowEntryPage()
        {
            InitializeComponent();

            var viewModel = new InitialFlowEntryViewModel(LoggerService);

            // XAML bindings without an explicit source resolve against this object.
            BindingContext = viewModel;
            viewModel.Title = "InitialFlowEntryPage";
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
