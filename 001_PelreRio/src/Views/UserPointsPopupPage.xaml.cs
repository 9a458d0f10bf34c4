using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Services;
using PelreRio.Models;

namespace PelreRio.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPointsPopupPage : PopupPage {        

        public UserPointsPopupPage(Points points = null) {            
            InitializeComponent();

            // With a null argument ItemsSource stays unset, so the list shows its empty-view
            // message.
            if(points != null)
                pointsList.ItemsSource = points.PointsDetail;
        }

        void Close_Tapped(object sender, EventArgs e) {
            ClosePopup();
        }

        protected override bool OnBackButtonPressed() {
            ClosePopup();
            // Returning true keeps the back press from passing to the system; PopAllAsync also removes any
            // other open popups, not just this one.
            return true;
        }

        async void ClosePopup() {
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
