/*
 * Drives the first onboarding prompt: its command takes a string flag and either goes straight to
 * the onboarding status page or asks the user to confirm first, sending them home if they decline.
 */
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Languages;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.ViewModels.OnBoarding
{
    public class OnBoardingViewModel : BaseViewModel
    {
        readonly IUserDialogs _userDialogs;
        SandboxedCommand<string> _SandboxedCommand;
        public SandboxedCommand<string> NextCommand
        {
            get => _SandboxedCommand;
            private set
            {
                if (Equals(NextCommand, value))
                {
                    return;
                }

                _SandboxedCommand = value;
                OnPropertyChanged(nameof(NextCommand));
            }
        }

        public OnBoardingViewModel(ILoggerService loggerService, IUserDialogs userDialogs) : base(loggerService)
        {
            _userDialogs = userDialogs;
            NextCommand = new SandboxedCommand<string>((param) => NextClicked(param));
        }

        /// <summary>
        /// Hides any loading dialog still showing when this page appears.
        /// </summary>
        public override void OnAppearing()
        {
            _userDialogs.HideLoading();
            base.OnAppearing();
        }

        /// <summary>
        /// The parameter must parse as a boolean, for example "True" or "false" in any case, since
        /// bool.Parse throws otherwise. The "///home" route is absolute, so it replaces the
        /// navigation stack instead of pushing onto it.
        /// </summary>
        async Task NextClicked(string parameter)
        {
            if (bool.Parse(parameter))
            {
                await Shell.Current.GoToAsync("/onboarding_status");
            }
            else
            {
                var requestConfirmation = await _userDialogs.ConfirmAsync(AppResources.RememberThatInOrderToCarryOutAnyOperationYouNeedToCompleteTheData, null, AppResources.Continue, AppResources.Exit);
                if (requestConfirmation)
                {
                    await Shell.Current.GoToAsync("/onboarding_status");
                }
                else
                {
                    await Shell.Current.GoToAsync("///home");
                }
            }
        }
    }
}
