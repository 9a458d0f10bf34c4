/*
 * Builds a XAML-defined page whose tap handler returns to the previous Shell page.
 */
using Xamarin.Forms;

namespace PelreRio.Views
{
    public partial class TermsAndConditionsPage : BasePage
    {
        public TermsAndConditionsPage()
        {
            InitializeComponent();
        }

        async void GoBack_Tapped(object sender, System.EventArgs e)
        {
            // ".." is Shell's relative route for popping back one navigation level.
            await Shell.Current.GoToAsync("..");
        }
    }
}
