/*
 * Backs the screen that comes before photographing the front of an identity document. Next opens
 * the shared camera route flagged as a document capture of the front side. Back returns to the
 * previous page. The settings instance is stored at construction.
 */
using PelreRio.Commands;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.Views.OnBoarding;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels.OnBoarding
{
    public class OnBoardingDocumentFrontViewModel : BaseViewModel
    {
        private readonly IAppSettings _appSettings;
        private SandboxedCommand nextCommand;
        private SandboxedCommand goBackCommand;

        public OnBoardingDocumentFrontViewModel(
            ILoggerService loggerService,
            IAppSettings appSettings) : base(loggerService)
        {
            _appSettings = appSettings;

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
            // The navigation is run through MainThread.InvokeOnMainThreadAsync, so it happens on
            // the UI thread whichever thread runs the command.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Interpolating a bool produces "True", so the query sent is
                // isDocument=True&isFrontDocument=True.
                await Shell.Current.GoToAsync($"/onboarding_camera?isDocument={true}&isFrontDocument={true}");
                return;
            });
        }

        private async Task GoBack()
        {
            await Shell.Current.GoToAsync("..");
        }
    }
}
