/*
 * Shows a popup that closes itself when the back button or a tapped element is pressed, both
 * routes using one helper that pops every open popup with animation.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardSerialNumberPopupPage : PopupPage
    {
        public CardSerialNumberPopupPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            ClosePopup();
            // Returning true marks the back press as handled, so the platform does not also
            // navigate back.
            return true;
        }

        private void Close_Tapped(object sender, EventArgs e)
        {
            ClosePopup();
        }

        async void ClosePopup()
        {
            // PopAllAsync clears the whole popup stack, not only this page.
            await PopupNavigation.Instance.PopAllAsync(true);
        }
    }
}
