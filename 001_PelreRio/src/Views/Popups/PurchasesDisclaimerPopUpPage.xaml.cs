/*
 * Code-behind for a purchases disclaimer popup: it binds a view model built from resolved app
 * settings, and closes the app through a platform service if the popup goes away with the terms
 * box unchecked.
 */
using System;
using System.Threading.Tasks;
using PelreRio.Interactions;
using PelreRio.Settings;
using PelreRio.ViewModels.PopUps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchasesDisclaimerPopUpPage
    {
        #region Protected members

        protected Action OnApearing;
        protected TaskCompletionSource<Object> Proccess;

        #endregion

        public PurchasesDisclaimerPopUpPage()
        {
            InitializeComponent();

            // The view model gets the app settings instance resolved through the type locator at
            // construction.
            BindingContext = new PurchasesDisclaimerPopUpViewModel(TypeLocator.Resolve<IAppSettings>());
        }
        
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Leaving the popup without accepting the terms ends the app; a checked box lets it
            // carry on.
            if (!TermsCheckBox.IsChecked)
            {
                DependencyService.Register<ICloseApplication>();

                var closeApp = DependencyService.Get<ICloseApplication>();

                closeApp.CloseApplication();
            }
        }
    }
}
