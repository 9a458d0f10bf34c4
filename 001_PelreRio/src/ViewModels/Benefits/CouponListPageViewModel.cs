/*
 * Backs a coupon list screen: on initialization it loads the business partner's coupons through
 * the operations service while a loading dialog shows, then exposes them as CouponsList for
 * binding. Commands built in the constructor navigate through the Shell, either popping to the
 * root, going back after a pause, or pushing a detail page for a tapped coupon. A failed load
 * leaves an empty list rather than null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Models;
using PelreRio.Models.Benefits;
using PelreRio.Repositories;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.Views.Benefits;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PelreRio.ViewModels.Benefits
{
    public class CouponListPageViewModel : BaseViewModel
    {
        readonly IAppSettings _appSettings;
        readonly IUserDialogs _userDialogs;
        readonly IOperationsService _operationsService;
        Coupon _coupon;
        List<Coupon> _coupons;

        public CouponListPageViewModel(
            ILoggerService loggerService,
            IAppSettings appSettings,
            IOperationsService operationsService,
            IUserDialogs userDialogs)
            : base(loggerService)
        {
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            _operationsService = operationsService;
            RegisterCommands();
        }

        protected override async Task InitializeAsync()
        {
            // Awaited first, so the base initialization runs only after CouponsList holds the
            // fetched coupons or the empty fallback.
            await FillCuoponsList();
            await base.InitializeAsync();
        }

        #region Properties

        public Coupon Coupon
        {
            get => _coupon;
            set => SetProperty(ref _coupon, value);
        }

        public List<Coupon> CouponsList
        {
            get => _coupons;
            set => SetProperty(ref _coupons, value);
        }
        #endregion

        #region Commands
        private SandboxedCommand _goToHomeCommand;
        public SandboxedCommand GoToHomeCommand { get => _goToHomeCommand; set => SetProperty(ref _goToHomeCommand, value); }

        private SandboxedCommand _goBackCommand;
        public SandboxedCommand GoBackCommand { get => _goBackCommand; private set => SetProperty(ref _goBackCommand, value); }

        private SandboxedCommand<Coupon> _goToCouponCommad;
        public SandboxedCommand<Coupon> GoToCouponCommad { get => _goToCouponCommad; set => SetProperty(ref _goToCouponCommad, value); }


        #region Funcions
        private async Task GoToHome()
        {
            await Shell.Current.Navigation.PopToRootAsync();
        }

        private async Task GoBack()
        {
            // Waits 900 ms, then pops one level with the relative ".." route.
            await Task.Delay(900);
            await Shell.Current.GoToAsync("..");
        }

        private async Task GoToCoupon(Coupon coupon)
        {
            // Copies productName into name before the detail page is built, so the page sees the
            // product name in name; this changes the passed coupon object itself, not a copy.
            coupon.name = coupon.productName;
            await Shell.Current.Navigation.PushAsync(new CouponPage(coupon));
        }
        #endregion


        #endregion

        #region Helper Methods

        /// <summary>
        /// Builds all three commands; it returns a completed task because nothing is awaited, and
        /// the constructor ignores that task.
        /// </summary>
        private Task RegisterCommands()
        {
            GoToHomeCommand = new SandboxedCommand(GoToHome);
            GoBackCommand = new SandboxedCommand(GoBack);
            GoToCouponCommad = new SandboxedCommand<Coupon>(GoToCoupon);
            return Task.CompletedTask;
        }

        private async Task FillCuoponsList()
        {
            try
            {
                _userDialogs.ShowLoading();
                var coupons = await _operationsService.GetCouponsAsync(_appSettings.BusinessPartnerId);
                // Wraps the result in a new list, so the property receives a fresh reference.
                CouponsList = new List<Coupon>(coupons);
            }
            catch (Exception e)
            {
                // On any fetch error the list becomes empty, never null, and the exception is
                // dropped without logging.
                CouponsList = new List<Coupon>();
            }
            finally
            {
                // Runs on success and on failure, so the loading dialog shown above is hidden
                // either way.
                _userDialogs.HideLoading();
            }
        }
        #endregion
    }
}
