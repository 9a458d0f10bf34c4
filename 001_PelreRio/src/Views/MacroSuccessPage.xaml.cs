/*
 * Builds a Xamarin.Forms page bound to a new MacroSuccessViewModel and keeps the hardware back
 * button from leaving it.
 */
using PelreRio.ViewModels.Transactions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    public partial class MacroSuccessPage : BasePage
    {
        public MacroSuccessPage()
        {
            InitializeComponent();

            MacroSuccessViewModel viewModel = new MacroSuccessViewModel(LoggerService);
            BindingContext = viewModel;
            viewModel.Title = "MacroSuccessPage";
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page is not popped.
            return true;
        }
    }
}
