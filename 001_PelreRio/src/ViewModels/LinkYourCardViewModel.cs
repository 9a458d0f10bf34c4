/*
 * Backs a screen with two navigation actions, both created in the constructor as SandboxedCommand
 * wrappers and exposed through change-notifying properties. EnterYourCardCommand pushes the
 * insert_card route relative to the current location. GoBackCommand goes to home through the
 * absolute "//home" route rather than stepping back one page.
 */
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Models;
using PelreRio.Models.Card;
using PelreRio.Services;
using PelreRio.Services.Logger;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class LinkYourCardViewModel : BaseViewModel
    {
        public LinkYourCardViewModel(ILoggerService loggerService) : base(loggerService)
        {
            EnterYourCardCommand = new SandboxedCommand(EnterYourCard);
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        private SandboxedCommand _enterYourCardCommand;
        public SandboxedCommand EnterYourCardCommand
        {
            get => _enterYourCardCommand;
            private set
            {
                if (Equals(_enterYourCardCommand, value)) return;
                _enterYourCardCommand = value;
                OnPropertyChanged(nameof(EnterYourCardCommand));
            }
        }

        private SandboxedCommand _goBackCommand;
        public SandboxedCommand GoBackCommand
        {
            get => _goBackCommand;
            private set
            {
                if (Equals(_goBackCommand, value)) return;
                _goBackCommand = value;
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }

        private async Task EnterYourCard()
        {
            await Shell.Current.GoToAsync("insert_card");
        }

        private async Task GoBack()
        {
           await Shell.Current.GoToAsync("//home");
        }
    }
}
