/*
 * Shows a searchable popup list of country phone codes and reports the prefix the user picks. The
 * constructor copies the given list into CountryCodes and makes the page its own binding context.
 * Typing filters by country name, ignoring case, into the list's ItemsSource and leaves
 * CountryCodes unchanged. Selecting an item sends its prefix through MessagingCenter under
 * "countryCodeSelected", then closes every open popup.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelreRio.Models;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace PelreRio.Views.Popups
{
    public partial class CountryPhoneCodesPopupPage : PopupPage
    {
        ObservableCollection<CountryCode> _countryCodes = new ObservableCollection<CountryCode>();

        public ObservableCollection<CountryCode> CountryCodes
        {
            get => _countryCodes;
            private set
            {
                // Assigning the same collection again neither replaces it nor raises a change
                // notification.
                if (Equals(CountryCodes, value))
                    return;

                _countryCodes = value;
                OnPropertyChanged(nameof(CountryCodes));
            }
        }

        public CountryPhoneCodesPopupPage(List<CountryCode> countryCodes)
        {
            InitializeComponent();

            BindingContext = this;

            CountryCodes = new ObservableCollection<CountryCode>(countryCodes);
        }

        protected override bool OnBackButtonPressed()
        {
            ClosePopup();

            // Returning true keeps the popup framework from popping again what PopAllAsync closes.
            return true;
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            string keyword = searchBar.Text;

            // Case is ignored on both sides, so the keyword "ar" matches "Argentina" and "Qatar".
            countries.ItemsSource = CountryCodes.Where(c => c.CountryName.ToLower().Contains(keyword.ToLower()));
        }

        private void CountriesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedCountry = e.CurrentSelection.FirstOrDefault() as CountryCode;

            // The sender is a new BasePage, so subscribers must name BasePage as the sender type
            // to receive the prefix.
            MessagingCenter.Send(new BasePage(), "countryCodeSelected", selectedCountry.PrefixCode);

            ClosePopup();
        }

        private async void ClosePopup()
        {
            // PopAllAsync closes all open popups, including any stacked beneath this one.
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
