/*
 * Help screen that binds a help view model, resets the flyout icon on each appearance, and handles
 * taps. Phone and email links open through the system launcher and copy the contact to the
 * clipboard if launching throws; another tap slides and fades a contact panel in or out.
 */
using PelreRio.Languages;
using PelreRio.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : BasePage
    {
        public HelpPage()
        {
            InitializeComponent();
            // The view model shares the base page's logger.
            var vm = new HelpViewModel(LoggerService);
            BindingContext = vm;
            vm.Title = "HelpPage";
        }

        protected override void OnAppearing()
        {
            SetFlyoutIcon(true);
            base.OnAppearing();
        }

        private async void OnPhoneTapped(object sender, EventArgs e)
        {
            try
            {
                await Launcher.OpenAsync(new Uri("tel:+5408005550100"));
            }
            catch (Exception)
            {
                // Any launch failure falls back to copying the number for the user.
                await Clipboard.SetTextAsync("+5408005550100");
            }
        }

        private async void OnEmailTapped(object sender, EventArgs e)
        {
            try
            {
                await Launcher.OpenAsync(new Uri("mailto:soporte@payments.example?subject=Necesito asistencia con mi cuenta PelreRio&body="));
            }
            catch (Exception)
            {
                // The email fallback copies the address and then shows an alert, which the phone
                // fallback does not.
                await Clipboard.SetTextAsync("soporte@payments.example");
                await DisplayAlert("Error", AppResources.CantOpenEmailApp, "OK");
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The hidden panel jumps 200 units right instantly, since duration 0 means no
            // animation, and becomes visible at opacity 0 so it cannot flash. It then fades in
            // over 500 ms while sliding back to x=0 over 300 ms.
            if (contactFrame.IsVisible == false)
            {
                await contactFrame.TranslateTo(200, 0, 0);
                contactFrame.IsVisible = true;
                contactFrame.Opacity = 0;
                await Task.WhenAll(
                    contactFrame.FadeTo(1, 500),
                    contactFrame.TranslateTo(0, 0, 300));
            }
            else
            {
                await Task.WhenAll(
                   contactFrame.FadeTo(0, 300),
                   contactFrame.TranslateTo(300, 0, 500));
                // Visibility is cleared only after both 300 ms and 500 ms exit animations finish,
                // so the fade and slide stay visible.
                contactFrame.IsVisible = false;
            }
        }
    }
}
