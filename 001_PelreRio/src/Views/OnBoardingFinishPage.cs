/*
 * Sets up the onboarding finish page by loading its layout and attaching a freshly built view
 * model.
 */
using Xamarin.Forms;

namespace PelreRio.Views
{
	public partial class OnBoardingFinishPage : BasePage
	{
		public OnBoardingFinishPage()
		{
			InitializeComponent();
			// Each page instance gets its own view model, built from services resolved at
			// construction time.
			BindingContext = new ViewModels.OnBoarding.OnBoardingFinishViewModel(LoggerService, TypeLocator.Resolve<Services.IOnBoardingService>(), TypeLocator.Resolve<Settings.IAppSettings>(), TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>())
			{
				Title = "OnBoardingFinishPage"
			};
		}
	}
}
