using MagicGradients;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardDetailsPage : BasePage
    {
        public CardDetailsPage()
        {
            // Loads the XAML layout; its named elements stay null until then.
            InitializeComponent();
        }
    }
}
