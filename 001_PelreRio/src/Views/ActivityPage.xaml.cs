/*
 * Code-behind for a page that builds an activity view model over the transaction, balance,
 * contact, settings and dialog services and binds to it. After the page appears, it watches the
 * view model's "...Loaded" notifications and passes the matching chart entries and transaction
 * counts to three charts. Two toolbar handlers switch between graph and list views by toggling the
 * icons and the ShowGraphs flag.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PelreRio.Enums;
using PelreRio.Languages;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels.Activity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityPage : BasePage
    {
        readonly ActivityViewModel _vm;
        public ActivityPage()
        {
            InitializeComponent();
            // The view model must exist before it becomes the BindingContext below;
            // ActivityType.All is passed in as its activity filter.
            _vm = new ActivityViewModel(LoggerService, TypeLocator.Resolve<ITransactionService>(),
                                        TypeLocator.Resolve<IBalanceService>(), TypeLocator.Resolve<IContactsService>(),
                                        TypeLocator.Resolve<IAppSettings>(), TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>(),
                                        ActivityType.All);
            this.BindingContext = _vm;
            _vm.Title = "ActivityPage";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Only notifications raised after the page first appears reach the charts; any raised
            // earlier are not seen by this handler.
            _vm.PropertyChanged += OnViewModelPropertyChanged;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The names are matched as literal strings, so they must equal exactly what the view
            // model raises.
            if (e.PropertyName == "AllTransactionsChartEntriesLoaded")
            {
                allActivitiesPieChart.ItemsSource = _vm.AllTransactionsChartEntries;
            }

            if(e.PropertyName == "ReceivedTransactionsChartEntriesLoaded")
            {
                receivedActivititesLineChart.ItemsSource = _vm.ReceivedTransactionsChartEntries;
                // The total is the count of received transactions, not the number of chart
                // entries.
                receivedActivititesLineChart.TotalReceived = $"{_vm.ReceivedTransactions.Count}";
            }

            if(e.PropertyName == "SentTransactionsChartEntriesLoaded")
            {
                sentActivititesLineChart.ItemsSource = _vm.SentTransactionsChartEntries;
                // The sent chart shows its sent count through the property named TotalReceived.
                sentActivititesLineChart.TotalReceived = $"{_vm.SentTransactions.Count}";
            }
        }

        private void GraphToolbarItem_Clicked(object sender, System.EventArgs e)
        {
            this.SwitchIcons();
            _vm.ShowGraphs = true;
            // ForceLayout runs after ShowGraphs is set, so the charts are laid out again once the
            // graph view is requested.
            allActivitiesPieChart.ForceLayout();
            receivedActivititesLineChart.ForceLayout();
            sentActivititesLineChart.ForceLayout();
        }

        private void ListToolbarItem_Clicked(object sender, System.EventArgs e)
        {
            this.SwitchIcons();
            _vm.ShowGraphs = false;
        }

        private void SwitchIcons()
        {
            // Both icons are inverted, so they stay opposite only if exactly one starts visible.
            graphIcon.IsVisible = !graphIcon.IsVisible;
            listIcon.IsVisible = !listIcon.IsVisible;
        }

    }
}
