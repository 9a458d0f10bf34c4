/*
 * Shows the detail page for one benefit category. The constructor resolves services through
 * TypeLocator and passes them, with the chosen category, into a view model. That view model then
 * becomes the page's binding context, so the XAML bindings read their data from it.
 */
using PelreRio.ViewModels.Benefits;
using PelreRio.Models.Benefits;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views.Benefits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BenefitCategoryDetailPage : BasePage
    {
        /// <summary>
        /// Built once in the constructor and held for the lifetime of this page instance.
        /// </summary>
        private readonly BenefitCategoryDetailPageViewModel vm;

        public BenefitCategoryDetailPage(Category category)
        {
            InitializeComponent();
            // LoggerService comes from BasePage. The other dependencies are resolved at
            // construction time.
            vm = new BenefitCategoryDetailPageViewModel(LoggerService,
                                                     TypeLocator.Resolve<Services.INotificationsService>(),
                                                     TypeLocator.Resolve<Repositories.INotificationsRepository>(),
                                                     TypeLocator.Resolve<Settings.IAppSettings>(),
                                                     TypeLocator.Resolve<Services.IOperationsService>(),
                                                      TypeLocator.Resolve<global::Acr.UserDialogs.IUserDialogs>(),
                                                      category);

            // Runs after InitializeComponent, so the XAML-created elements inherit this context.
            BindingContext = vm;
            vm.Title = "Benifits SubCategories list";
        }

        void CollectionView_Scrolled(System.Object sender, Xamarin.Forms.ItemsViewScrolledEventArgs e)
        {

        }

        void CollectionView_RemainingItemsThresholdReached(System.Object sender, System.EventArgs e)
        {
        }
    }
}
