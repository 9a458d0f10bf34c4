/*
 * A popup that lists price entries bound to the page itself and closes by a tap or the back
 * button, both of which pop every open popup, not only this one.
 */
using System.Collections.ObjectModel;
using Xamarin.CommunityToolkit.Extensions;
using PelreRio.Models.OnBoarding;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ContentPage = Rg.Plugins.Popup.Pages.PopupPage;

namespace PelreRio.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BonusRangesPopupPage : ContentPage
    {
        private ObservableCollection<PriceDto> _bonusPercentages;
        
        public BonusRangesPopupPage(ObservableCollection<PriceDto> percentages)
        {
            InitializeComponent();

            // The page is its own binding source, so the XAML reads BonusPercentages directly.
            BindingContext = this;
            
            // Copies the passed items into a new collection, so later adds or removes by the
            // caller don't show here; a null argument throws.
            BonusPercentages = new ObservableCollection<PriceDto>(percentages);
        }

        protected override bool OnBackButtonPressed()
        {
            ClosePopup();
            // Returning true marks the back press handled, so default navigation doesn't also run.
            return true;
        }

        public ObservableCollection<PriceDto> BonusPercentages
        {
            get => _bonusPercentages;
            set
            {
                if (Equals(BonusPercentages, value))
                    return;
                _bonusPercentages = value;
                OnPropertyChanged();
            }
        }

        private void Close_Tapped(object sender, System.EventArgs e)
        {
            ClosePopup();
        }

        private async void ClosePopup()
        {
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
