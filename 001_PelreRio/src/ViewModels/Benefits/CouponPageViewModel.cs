/*
 * Backs a single-coupon detail screen: the coupon is handed in at construction and exposed for
 * binding, and three commands act on it. One copies the coupon's successCode to the clipboard and
 * shows a toast, and the others navigate through the Shell to the root or one level back.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Acr.UserDialogs.Infrastructure;
using PelreRio.Commands;
using PelreRio.Models;
using PelreRio.Models.Benefits;
using PelreRio.Repositories;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PelreRio.ViewModels.Benefits
{
    public class CouponPageViewModel : BaseViewModel
    {
        readonly INotificationsService _notificationsService;
        readonly INotificationsRepository _notificationsRepository;
        readonly IAppSettings _appSettings;
        readonly IUserDialogs _userDialogs;
        readonly IOperationsService _operationsService;
        Coupon _coupon;

        public Coupon Coupon {
            get => _coupon;
            set => SetProperty(ref _coupon, value);
        }

        #region Constructor
        public CouponPageViewModel(ILoggerService loggerService,
            INotificationsService notificationsService,
            INotificationsRepository notificationsRepository,
            IAppSettings appSettings,
            IOperationsService operationsService,
            IUserDialogs userDialogs,
            Coupon coupon)
            : base(loggerService)
        {
            _notificationsService = notificationsService;
            _notificationsRepository = notificationsRepository;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            _operationsService = operationsService;
            // Set before RegisterCommands; CopyCouponToClipBoard reads the backing field when it
            // runs, so replacing Coupon later changes what gets copied.
            Coupon = coupon;
            RegisterCommands();
        }
        #endregion

        #region Commands
        private Command _goToHomeCommand;
        public Command GoToHomeCommand { get => _goToHomeCommand; set => SetProperty(ref _goToHomeCommand, value); }

        private SandboxedCommand _goBackCommand;
        public SandboxedCommand GoBackCommand { get => _goBackCommand; private set => SetProperty(ref _goBackCommand, value); }

        private SandboxedCommand _copyCouponCommand;
        public SandboxedCommand CopyCouponCommand { get => _copyCouponCommand; set => SetProperty(ref _copyCouponCommand, value); }

        #region Funcions
        /// <summary>
        /// async void so it fits the Action that Command takes; the caller cannot await the
        /// navigation or observe its exceptions.
        /// </summary>
        private async void GoToHome()
        {
            await Shell.Current.Navigation.PopToRootAsync();
        }

        private async Task GoBack()
        {
            // The relative route ".." pops one page off the Shell navigation stack.
            await Shell.Current.GoToAsync("..");
        }

        private async Task CopyCouponToClipBoard()
        {
            // Reads the field, so whichever coupon is current at execution time is copied; the
            // toast appears only after the clipboard write completes.
            await Clipboard.SetTextAsync(_coupon.successCode);
            _userDialogs.Toast("Cupón copiado al portapapeles");
        }
        #endregion


        #endregion

        #region Helper Methods
        private void RegisterCommands()
        {
            // Home uses a plain Command over an Action, while back and copy wrap Task-returning
            // methods in SandboxedCommand.
            GoToHomeCommand = new Command(GoToHome);
            GoBackCommand = new SandboxedCommand(GoBack);
            CopyCouponCommand = new SandboxedCommand(CopyCouponToClipBoard);
        }
        #endregion
    }

}
