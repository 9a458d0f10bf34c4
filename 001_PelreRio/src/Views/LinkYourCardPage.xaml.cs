/*
 * Loads the page's XAML layout, then binds a new view model created with the page's LoggerService
 * and gives it a fixed title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelreRio.ViewModels;

namespace PelreRio.Views
{
    public partial class LinkYourCardPage : BasePage
    {
        public LinkYourCardPage()
        {
            InitializeComponent();
            var viewModel = new LinkYourCardViewModel(LoggerService);
            BindingContext = viewModel;
            viewModel.Title = "LinkYourCardPage";
        }
    }
}
