/*
 * Ends onboarding by moving the user to the home route when the next command fires.
 */
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Services.Logger;
using Xamarin.Forms;

namespace PelreRio.ViewModels.OnBoarding
{
    public class OnBoardingSuccessViewModel : BaseViewModel
    {
        private SandboxedCommand _nextCommand;

        public OnBoardingSuccessViewModel(ILoggerService loggerService) : base(loggerService)
        {
            NextCommand = new SandboxedCommand(NextClicked);
        }

        public SandboxedCommand NextCommand
        {
            get => _nextCommand;
            private set
            {
                if (Equals(_nextCommand, value))
                {
                    return;
                }

                _nextCommand = value;
                OnPropertyChanged();
            }
        }

        private async Task NextClicked()
        {
            // The "///" prefix makes this an absolute Shell route, which replaces the navigation
            // stack so back navigation does not return to onboarding.
            await Shell.Current.GoToAsync("///home");
        }
    }
}
