/*
 * Backs the screen that comes before photographing the back of an identity document. Next opens
 * the same camera route as the front-side screen, and only the isFrontDocument flag tells the
 * camera page which side it is capturing. Back returns to the previous page.
 */
using PelreRio.Commands;
using PelreRio.Services.Logger;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelreRio.ViewModels.OnBoarding
{
    public class OnBoardingDocumentRearViewModel : BaseViewModel
    {
        private SandboxedCommand nextCommand;
        private SandboxedCommand goBackCommand;

        public OnBoardingDocumentRearViewModel(
            ILoggerService loggerService) : base(loggerService)
        {

            NextCommand = new SandboxedCommand(NextClicked);
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        public SandboxedCommand NextCommand
        {
            get => nextCommand;
            private set
            {
                if (Equals(nextCommand, value))
                    return;

                nextCommand = value;
                OnPropertyChanged(nameof(NextCommand));
            }
        }

        public SandboxedCommand GoBackCommand
        {
            get => goBackCommand;
            private set
            {
                if (Equals(goBackCommand, value))
                    return;

                goBackCommand = value;
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }

        private async Task NextClicked()
        {
            // Interpolated bools produce isDocument=True&isFrontDocument=False. Unlike the
            // front-side screen, this call is not wrapped in a main-thread invoke.
            await Shell.Current.GoToAsync($"/onboarding_camera?isDocument={true}&isFrontDocument={false}");
        }

        private async Task GoBack()
        {
            await Shell.Current.GoToAsync("..");
        }
    }
}
