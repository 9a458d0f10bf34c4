/*
 * Builds the cellphone onboarding screen by creating its view model from the page's LoggerService
 * and services resolved through TypeLocator, binding it, and copying each country code published
 * under "countryCodeSelected" into SelectedCode.
 */
using System;
using Xamarin.Forms;

namespace PelreRio.Views
{
    public partial class OnBoardingCellphonePage : BasePage
    {
        private readonly ViewModels.OnBoarding.OnBoardingCellphoneViewModel _vm;
        
        public OnBoardingCellphonePage()
        {
            InitializeComponent();
            
            this._vm = new ViewModels.OnBoarding.OnBoardingCellphoneViewModel(LoggerService, 
                TypeLocator.Resolve<PelreRio.Services.IOnBoardingService>(), TypeLocator.Resolve<Settings.IAppSettings>(), TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>());
            
            this.BindingContext = _vm;
                        
            _vm.Title = nameof(OnBoardingCellphonePage);
            
            // Only messages sent with a BasePage as sender and a string payload reach this
            // handler, which is registered under this page.
            MessagingCenter.Subscribe<BasePage, string>(this, "countryCodeSelected", (sender, args) =>
            {
                _vm.SelectedCode = args;
                
            });            
        }
    }
}
