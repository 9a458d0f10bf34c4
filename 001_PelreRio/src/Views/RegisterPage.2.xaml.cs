using Xamarin.Forms;

namespace PelreRio.Views
{
    public partial class RegisterPage : BasePage
    {
        /// <summary>
        /// Label showing the chosen dialing code on the registration page.
        /// </summary>
        private Label countryCode;
    }
}
