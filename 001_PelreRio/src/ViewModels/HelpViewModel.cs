/*
 * Backs a help page whose only behavior is a sandboxed command that navigates one level back in
 * the Shell stack.
 */
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Services.Logger;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class HelpViewModel : BaseViewModel
    {
        private SandboxedCommand _goBackCommand;

        public HelpViewModel(ILoggerService loggerService) : base(loggerService)
        {
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        public SandboxedCommand GoBackCommand
        {
            get => _goBackCommand;
            private set
            {
                if (Equals(GoBackCommand, value)) return;
                _goBackCommand = value;
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }

        /// <summary>
        /// The ".." route pops to the previous page in the Shell navigation stack.
        /// </summary>
        private async Task GoBack() => await Shell.Current.GoToAsync("..");
    }
}
