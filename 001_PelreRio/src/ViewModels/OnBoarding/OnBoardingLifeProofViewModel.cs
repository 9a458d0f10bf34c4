/*
 * Serves the life-proof step with two Shell navigation commands: next opens the camera route for a
 * non-document capture, back pops one level.
 */
using PelreRio.Commands;
using PelreRio.Services.Logger;
using System.Threading.Tasks;

namespace PelreRio.ViewModels.OnBoarding
{
    public class OnBoardingLifeProofViewModel : BaseViewModel
    {
        public OnBoardingLifeProofViewModel(ILoggerService loggerService) : base(loggerService) 
        {
            NextCommand = new SandboxedCommand(NextClicked);
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        public SandboxedCommand NextCommand { get; }

        public SandboxedCommand GoBackCommand { get; }

        private async Task NextClicked()
        {
            // Interpolated bools render as "False", so the query reads
            // isDocument=False&isFrontDocument=False.
            await Xamarin.Forms.Shell.Current.GoToAsync($"/onboarding_camera?isDocument={false}&isFrontDocument={false}");
        }

        private async Task GoBack()
        {
            await Xamarin.Forms.Shell.Current.GoToAsync("..");
        }
    }
}
