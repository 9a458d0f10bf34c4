/*
 * Code-behind for a compiled XAML tabbed page that keeps iOS content inside the safe area and
 * hides the Shell tab bar.
 */
using MagicGradients;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardOperationsPage : TabbedPage
    {
        public CardOperationsPage()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // Hides the Shell's own tab bar while this page shows, so only this page's tabs
            // appear.
            Shell.SetTabBarIsVisible(this, false);
        }
    }
}
