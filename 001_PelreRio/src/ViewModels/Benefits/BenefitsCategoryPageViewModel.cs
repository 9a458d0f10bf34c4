/*
 * Backs the benefits category list page: it loads the top-level categories, drops one entry by
 * name, and offers navigation to a category's detail page, the active coupon list, the previous
 * page and the root page. The constructor only stores services and sets IsWelvotraUser. Loading
 * and command creation wait for InitializeAsync, so until it runs CategoryList and every command
 * property are null. FillCategoryList fetches through IOperationsService while a loader is shown,
 * and publishes the result as a new List.
 */
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Models.Benefits;
using PelreRio.Repositories;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.Views;
using PelreRio.Views.Benefits;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelreRio.ViewModels.Benefits
{
    
    public class BenefitsCategoryPageViewModel : BaseViewModel
    {
        private readonly INotificationsService _notificationsService;
        private readonly INotificationsRepository _notificationsRepository;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private readonly IOperationsService _operationsService;
        private List<Category> categoryList;
        private bool isWelvotraUser;
        private SandboxedCommand goBackCommand;
        private SandboxedCommand<Category> goToBenefitCategoryDetailsCommand;
        private SandboxedCommand goToHomeCommand;
        private SandboxedCommand goToActiveCouponsPageCommand;

        public List<Category> CategoryList
        {
            get => this.categoryList;
            set
            {
                if (object.Equals((object)this.CategoryList, (object)value))
                    return;
                this.categoryList = value;
                this.OnPropertyChanged(nameof (CategoryList));
            }
        }

        public BenefitsCategoryPageViewModel(
          ILoggerService loggerService,
          INotificationsService notificationsService,
          INotificationsRepository notificationsRepository,
          IAppSettings appSettings,
          IOperationsService operationsService,
          IUserDialogs userDialogs)
          :base(loggerService)
        {
            this._notificationsService = notificationsService;
            this._notificationsRepository = notificationsRepository;
            this._appSettings = appSettings;
            this._userDialogs = userDialogs;
            this._operationsService = operationsService;
            // IsWelvotraUser is true for any non-zero BusinessPartnerId and false for 0; it is
            // read once here and not refreshed if the setting changes later.
            this.IsWelvotraUser = !this._appSettings.BusinessPartnerId.Equals(0L);
        }

        protected override async Task InitializeAsync()
        {
            try
            {
                // RegisterCommands sits in the finally block so the commands exist even when the
                // load throws; the exception still propagates and base.InitializeAsync is then
                // skipped. Commands are created only after the category request ends, so the
                // page's buttons bind to null until then.
                await this.FillCategoryList();
            }
            finally
            {
                this.RegisterCommands();
            }
            await base.InitializeAsync();
        }

        public bool IsWelvotraUser
        {
            get => this.isWelvotraUser;
            set
            {
                if (this.isWelvotraUser == value)
                    return;
                this.isWelvotraUser = value;
                this.OnPropertyChanged(nameof (IsWelvotraUser));
            }
        }

        public SandboxedCommand GoBackCommand
        {
            get => this.goBackCommand;
            private set
            {
                if (object.Equals((object)this.goBackCommand, (object)value))
                    return;
                this.goBackCommand = value;
                this.OnPropertyChanged(nameof (GoBackCommand));
            }
        }

        public SandboxedCommand<Category> GoToBenefitCategoryDetailsCommand
        {
            get => this.goToBenefitCategoryDetailsCommand;
            set
            {
                if (object.Equals((object)this.GoToBenefitCategoryDetailsCommand, (object)value))
                    return;
                this.goToBenefitCategoryDetailsCommand = value;
                this.OnPropertyChanged(nameof (GoToBenefitCategoryDetailsCommand));
            }
        }

        public SandboxedCommand GoToHomeCommand
        {
            get => this.goToHomeCommand;
            set
            {
                if (object.Equals((object)this.goToHomeCommand, (object)value))
                    return;
                this.goToHomeCommand = value;
                this.OnPropertyChanged(nameof (GoToHomeCommand));
            }
        }

        public SandboxedCommand GoToActiveCouponsPageCommand
        {
            get => this.goToActiveCouponsPageCommand;
            set
            {
                if (object.Equals((object)this.goToActiveCouponsPageCommand, (object)value))
                    return;
                this.goToActiveCouponsPageCommand = value;
                this.OnPropertyChanged(nameof (GoToActiveCouponsPageCommand));
            }
        }

        private async Task GoBack()
        {
            // A 900 ms pause precedes the Shell back navigation on every call.
            await Task.Delay(900);
            await Xamarin.Forms.Shell.Current.GoToAsync((ShellNavigationState)"..");
        }

        private async Task GoToBenefitCategoryDetails(Category categpry)
        {
            // The chosen Category goes to the BenefitCategoryDetailPage constructor, and that page
            // is pushed onto the Shell navigation stack.
            await Xamarin.Forms.Shell.Current.Navigation.PushAsync((Xamarin.Forms.Page) new BenefitCategoryDetailPage(categpry));
        }

        private async Task GoToHome() => await Xamarin.Forms.Shell.Current.Navigation.PopToRootAsync(true);

        private async Task GoToActiveCouponsPage()
        {
            // "benefit_coupon_list" is a Shell route name; Shell throws if no route with that name
            // is registered.
            await Xamarin.Forms.Shell.Current.GoToAsync((ShellNavigationState)"benefit_coupon_list");
        }

        private void RegisterCommands()
        {
            this.GoBackCommand = new SandboxedCommand(this.GoBack);
            this.GoToHomeCommand = new SandboxedCommand(this.GoToHome);
            this.GoToBenefitCategoryDetailsCommand = new SandboxedCommand<Category>(this.GoToBenefitCategoryDetails);
            this.GoToActiveCouponsPageCommand = new SandboxedCommand(this.GoToActiveCouponsPage);
        }

        private async Task FillCategoryList()
        {
           
                // HideLoading runs in the finally block, so the loader is hidden even if
                // GetCategorysAsync throws.
                _userDialogs.ShowLoading();
                try
                {
                var categories = await _operationsService.GetCategorysAsync();
                // SingleOrDefault matches the name exactly, case included. No match gives null and
                // nothing is removed. Two or more entries named "Nuevo Nodo" make it throw
                // InvalidOperationException, which passes out after the finally hides the loader.
                var nuevoNodo = categories.SingleOrDefault(c => c.name == "Nuevo Nodo");
                if (nuevoNodo != null)
                {
                    // Remove works on the returned collection itself, so GetCategorysAsync must
                    // return a list that allows removal.
                    categories.Remove(nuevoNodo);
                }
                // Copying into a new List gives the setter a new reference, so PropertyChanged is
                // raised even when a reload returns the same items.
                CategoryList = new List<Category>(categories);
                }
                finally
                {
                _userDialogs.HideLoading();
                }
          
        }
    }
}
