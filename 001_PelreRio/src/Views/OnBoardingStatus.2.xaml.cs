using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingStatus : BasePage
    {
        /// <summary>
        /// Without a back-button override, default back handling applies to this page.
        /// </summary>
        public OnBoardingStatus()
        {
        }
    }
}
