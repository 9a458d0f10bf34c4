/*
 * Handles the confirmation page after a card payment: its command takes a string parameter, and
 * only Home has an effect, clearing the navigation stack without animation and then switching to
 * the absolute home route.
 */
using System;
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Services.Logger;
using Xamarin.Forms;


namespace PelreRio.ViewModels.Transactions
{
    public class MacroSuccessViewModel : BaseViewModel
    {
        private SandboxedCommand<string> nextCommand;

        public MacroSuccessViewModel(ILoggerService loggerService) : base(loggerService)
        {
            NextCommand = new SandboxedCommand<string>((param) => NextClicked(param));
        }

        public SandboxedCommand<string> NextCommand
        {
            get => nextCommand;
            private set
            {
                if (Equals(NextCommand, value))
                    return;

                nextCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Any parameter other than Home, including null, is ignored.
        /// </summary>
        private async Task NextClicked(string parameter)
        {
            if (parameter == "Home")
            {
                await Shell.Current.Navigation.PopToRootAsync(false);
                await Shell.Current.GoToAsync("///home");
            }
        }
    }
}
