/*
 * Shows a popup listing countries that the user can filter by typing in a search bar. Picking a
 * country broadcasts it as a JSON string through MessagingCenter under "countrySelected", then
 * closes the popup. The list is filtered against a private copy of the countries passed in, so
 * clearing the search restores the full list. Back presses and selections both close the popup the
 * same way.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using PelreRio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCountryPopupPage
    {
        public SelectCountryPopupPage(ObservableCollection<Country> countries)
        {
            InitializeComponent();

            // Binding to the page itself lets the XAML bind straight to Countries.
            BindingContext = this;

            // Copying the items means later changes to the caller's collection do not show here.
            Countries = new ObservableCollection<Country>(countries);
        }

        #region -- Public properties --

        private ObservableCollection<Country> _Countries = new ObservableCollection<Country>();
        public ObservableCollection<Country> Countries
        {
            get { return _Countries; }
            private set
            {
                // Assigning the same collection again raises no change notification.
                if (Equals(Countries, value))
                    return;

                _Countries = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region -- Overrpide methods --

        protected override bool OnBackButtonPressed()
        {
            ClosePopup();
            // Returning true keeps the popup framework from popping again what ClosePopup closes.
            return true;
        }

        #endregion

        #region -- Private helpers --

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            var keyword = searchBar.Text;
            // The match is a case-insensitive substring test, so "ger" matches both "Germany" and
            // "Algeria"; Countries itself is never changed.
            countries.ItemsSource = _Countries.Where(c => c.Name.ToLower().Contains(keyword.ToLower()));
        }

        private void CountriesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the selection is cleared this is null, and JSON.NET serializes it as "null".
            var currentSelection = e.CurrentSelection.FirstOrDefault() as Country;

            MessagingCenter.Send(new BasePage(), "countrySelected", JsonConvert.SerializeObject(currentSelection));
            ClosePopup();
        }

        private async void ClosePopup()
        {
            // This pops every popup on the stack, not just this one.
            await PopupNavigation.Instance.PopAllAsync();
        }

        #endregion
    }
}
