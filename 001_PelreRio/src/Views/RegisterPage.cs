using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
	[XamlFilePath("Views/Access/RegisterPage.xaml")]
	public partial class RegisterPage : BasePage
	{
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label countryCode;

		public RegisterPage()
		{
			{
				InitializeComponent();
				var vm = new ViewModels.RegisterViewModel(LoggerService, TypeLocator.Resolve<Services.IAuthenticationService>(), TypeLocator.Resolve<Settings.IAppSettings>(), TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>());
				BindingContext = vm;
				vm.Title = "RegisterPage";
				MessagingCenter.Subscribe((object)this, "countryCodeSelected", (Action<BasePage, string>)((sender, args) =>
				{
					vm.SelectedCode = args;
				}), (BasePage)null);
			}
		}
	}
}
