/*
 * Handles the rejected-onboarding screen's single command, whose string parameter picks the
 * destination: "Home" goes to the absolute home route, and any other value goes to the URI stored
 * in IAppSettings.CurrentOperation.
 */
using PelreRio.Commands;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelreRio.ViewModels.OnBoarding
{
    public class OnBoardingRejectedViewModel : BaseViewModel
    {
        public OnBoardingRejectedViewModel(ILoggerService loggerService) : base(loggerService)
        {
            NextCommand = new SandboxedCommand<string>((param) => NextClicked(param));
        }

        public SandboxedCommand<string> NextCommand { get; }

        private async Task NextClicked(string parameter)
        {
            if (parameter == "Home")
            {
                await Shell.Current.GoToAsync("///home");
            }
            else
            {
                // Settings are resolved at click time, so whatever operation is stored at that
                // moment is used.
                var settings = TypeLocator.Resolve<IAppSettings>();
                await Shell.Current.GoToAsync(new Uri(settings.CurrentOperation));
            }
        }
    }
}
