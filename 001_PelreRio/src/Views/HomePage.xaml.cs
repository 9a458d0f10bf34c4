/*
 * Home screen code-behind: it builds its view model from resolved services, turns the amount typed
 * into an editor into a quantity, bonus percentage and quote on that view model, and animates a
 * news banner. The view model starts the banner by sending a "StartTimer" message, which the
 * constructor subscribes to. On the first tick the banner slides out, is refilled and slides back,
 * then the timer stops and the subscription is dropped. Leaving the page clears the entered amount
 * and stops the timer.
 */
using PelreRio.Models.OnBoarding;
using PelreRio.Repositories;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels;
using Plugin.InputKit.Shared.Abstraction;
using Rg.Plugins.Popup.Services;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelreRio.Views
{
    public partial class HomePage : BasePage
    {
        private readonly HomeViewModel _vm;
        private System.Timers.Timer NewsTimer;

        public HomePage()
        {
            InitializeComponent();
            MovementsView.ItemTemplate = CreateMovementItemTemplate();
            OutStandingBenefitsView.ItemTemplate = CreateOutstandingBenefitTemplate();
            _vm = new HomeViewModel(
                LoggerService,
                TypeLocator.Resolve<IBalanceService>(),
                TypeLocator.Resolve<IOnBoardingService>(),
                TypeLocator.Resolve<ITransactionService>(),
                TypeLocator.Resolve<IOperationsService>(),
                TypeLocator.Resolve<INotificationsService>(),
                TypeLocator.Resolve<ICardService>(),
                TypeLocator.Resolve<IDollarQuoteRepository>(),
                TypeLocator.Resolve<IAppSettings>(),
                TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>()
                );
            BindingContext = _vm;
            _vm.Title = "HomePage";
            RegisterMessages();
        }
        protected override void OnDisappearing()
        {
            // Clearing the amount and the reales equivalent means the calculation starts empty
            // when the page is shown again.
            _vm.Quantity = null;
            AccountHeader.Scale = 1;
            NewsTimer?.Stop();
            base.OnDisappearing();
            _vm.RealesEquivalentAmount = 0;
        }
        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A lone separator, single or doubled, is not an amount yet, so the previous values
            // stay while the user keeps typing.
            if (e.NewTextValue == "." || e.NewTextValue == "," || e.NewTextValue == ",," || e.NewTextValue == "..")
            {
                return;
            }
            else if (string.IsNullOrEmpty(e.NewTextValue) || e.NewTextValue.Equals("0"))
            {
                _vm.Quantity = 0;
                // With no amount, the bonus falls back to the first tier's percentage, or to the
                // type's default when there are no tiers.
                _vm.DefaultBonus = _vm.BonusPercentages.Select(p => p.Percentage).FirstOrDefault();
                _vm.RealesEquivalentAmount = 0;
            }
            else
            {

                var quantity = e.NewTextValue;


                if (string.IsNullOrEmpty(quantity))
                {
                    _vm.Quantity = null;
                    return;
                }
                else if (decimal.TryParse(quantity.Replace(',', '.'), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var amount))
                {
                    // Either "." or "," is taken as the decimal separator, whatever the device's
                    // culture; text that is not an amount keeps the previous state, as above.
                    _vm.Quantity = Math.Round(amount, 2);
                }
                else
                {
                    return;
                }

                // Ranges are inclusive and every matching tier overwrites the bonus, so the last
                // match wins. For example, with tiers 0–100 at 2 and 100–500 at 5, an amount of
                // 100 gets 5. If no tier matches, the previous bonus is kept.
                foreach (PriceDto p in _vm.BonusPercentages)
                {

                    if (_vm.Quantity >= p.MinimumAmount && _vm.Quantity <= p.MaximumAmount)
                    {
                        _vm.DefaultBonus = p.Percentage;

                    }
                }
                // Worked example: with Compra 200 and bonus 5, BonusAmount is 10 and FinalQuote is
                // 210. The reales amount is computed after both are set.
                _vm.BonusAmount = (_vm.DailyDollarQuote.Compra * _vm.DefaultBonus) / 100;
                _vm.FinalQuote = (_vm.DailyDollarQuote.Compra * _vm.DefaultBonus) / 100 + _vm.DailyDollarQuote.Compra;
                _vm.CalculateRealesAmount();
            }
        }
        private void StartTimer()
        {
            // Each message builds a new timer. It fires after 4000 ms, and setting Enabled starts
            // it.
            NewsTimer = new System.Timers.Timer();
            NewsTimer.Elapsed += (source, e) => Device.BeginInvokeOnMainThread(() => OnTimedEvent(source, e));
            NewsTimer.Interval = 4000;
            NewsTimer.Enabled = true;
        }
        private async void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            // Timer callbacks run off the UI thread, so each is posted to it: the animations and
            // MessagingCenter are not safe to use from another thread.
            await Task.WhenAll(
                      newsBanner.TranslateTo(-100, 0, 500),
                      newsBanner.FadeTo(0, 300)
                    );
            _vm.FillInfoBanner(3);
            await Task.WhenAll(
                 newsBanner.TranslateTo(0, 0, 500),
                 newsBanner.FadeTo(1, 300)
                );
            NewsTimer?.Stop();
            NewsTimer.Enabled = false;
            // After unsubscribing, further "StartTimer" messages no longer reach this page, so the
            // banner cycles only once.
            MessagingCenter.Unsubscribe<HomeViewModel>(this, "StartTimer");

        }
        private void RegisterMessages()
        {
            MessagingCenter.Subscribe<HomeViewModel>(this, "StartTimer", (sender) => StartTimer());
        }
    }
}
