/*
 * Builds the page from XAML and binds it to a new view model sharing the inherited logger.
 */
using PelreRio.ViewModels.LearnAndWin;
using Xamarin.Forms;

using FreshMvvm;

namespace PelreRio.Views
{
    public partial class AcademyPage : BasePage
    {
        public AcademyPage()
        {
            InitializeComponent();

            var viewModel = new AcademyViewModel(LoggerService);

            BindingContext = viewModel;
            viewModel.Title = "AcademyPage";
        }

        /// <summary>
        /// Returning true swallows the device back button.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
