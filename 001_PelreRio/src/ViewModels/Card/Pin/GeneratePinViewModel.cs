/*
 * Backs the page where the user sets a PIN for a card. It checks the entered Pin and sends it,
 * with the card id from settings, through ICardService. On success it shows the success area and
 * animates a check image. The page hands in that Image, and this view model animates it directly.
 * After success, the same GeneratePinCommand leads back to the card_details route.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Models.Card.Prisma;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.Languages;
using Xamarin.Forms;
namespace PelreRio.ViewModels.Card.Pin
{
    
    public class GeneratePinViewModel : BaseViewModel
    {
        private readonly ICardService _cardService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private bool showSuccesStack;
        private SandboxedCommand goBackCommand;
        private SandboxedCommand generatePinCommand;

        public bool ShowSuccesStack
        {
            get => this.showSuccesStack;
            set
            {
                if (this.showSuccesStack == value)
                    return;
                this.showSuccesStack = value;
                this.OnPropertyChanged(nameof (ShowSuccesStack));
            }
        }

        public GeneratePinViewModel(
          ILoggerService loggerService,
          ICardService cardService,
          IAppSettings appSettings,
          IUserDialogs userDialogs,
          Image checkImage)
          : base(loggerService)
        {
            this._cardService = cardService;
            this._appSettings = appSettings;
            this._userDialogs = userDialogs;
            // Commands are built in the constructor, so they exist as soon as the page binds.
            this.GoBackCommand = new SandboxedCommand(this.GoBack);
            this.GeneratePinCommand = new SandboxedCommand(this.GeneratePin);
            this._checkImage = checkImage;
        }

        public SandboxedCommand GoBackCommand
        {
            get => this.goBackCommand;
            private set
            {
                if (System.Object.Equals((object) this.goBackCommand, (object) value))
                    return;
                this.goBackCommand = value;
                this.OnPropertyChanged(nameof (GoBackCommand));
            }
        }

        public SandboxedCommand GeneratePinCommand
        {
            get => this.generatePinCommand;
            set
            {
                if (System.Object.Equals((object) this.generatePinCommand, (object) value))
                    return;
                this.generatePinCommand = value;
                this.OnPropertyChanged(nameof (GeneratePinCommand));
            }
        }

        public string Pin
        {
            get => this._pin;
            set
            {
                // Ordinal comparison skips the update only on an exact character match; the empty
                // property name then asks listeners to refresh every property.
                if (string.Equals(this._pin, value, System.StringComparison.Ordinal))
                    return;
                this._pin = value;
                this.OnPropertyChanged(nameof (Pin));
                this.OnPropertyChanged("");
            }
        }
        private string _pin;
        private Image _checkImage;

        private async Task GeneratePin()
        {
            // After a success the success stack stays shown, so pressing the command again
            // navigates back to the card, without sending the PIN again.
            if (this.ShowSuccesStack)
            {
                await this.GoBack();
                return;
            }
            // Only the length is checked. Null or fewer than 4 characters, for example "123",
            // shows YouMustEnterAValidPin through the _dialogService inherited from BaseViewModel.
            // "1234" goes on to the request.
            if (this.Pin == null || (this.Pin != null ? this.Pin.Length : 0) < 4)
            {
                await this._dialogService.ShowErrorDialogAsync(AppResources.Attention, AppResources.YouMustEnterAValidPin);
            }
            else
            {
                this._userDialogs.ShowLoading((string) null, new MaskType?());
                // GeneratePin returns a bool; false shows a generic "Error" dialog and leaves
                // ShowSuccesStack false, so the user can try again.
                if (!await this._cardService.GeneratePin(new CreatePinDto()
                {
                    Pin = this.Pin
                }, this._appSettings.NewCardId))
                {
                    await this._dialogService.ShowErrorDialogAsync(AppResources.Attention, "Error");
                    this._userDialogs.HideLoading();
                }
                else
                {
                    // The success flag is set before the animation starts, so the success area is
                    // visible while the image fades in.
                    this.ShowSuccesStack = true;
                    this._userDialogs.HideLoading();
                    // AnimateCheckedImage is async void and not awaited, so GeneratePin finishes
                    // while the animation still runs.
                    AnimateCheckedImage();
                }
                
            }
        }

        /// <summary>
        /// "card_details" is a Shell route; true animates the transition.
        /// </summary>
        private async Task GoBack() => await Xamarin.Forms.Shell.Current.GoToAsync((ShellNavigationState)"card_details", true);

        private async void AnimateCheckedImage()
        {
            // The image is reset to transparent and zero scale before being made visible, so every
            // run starts from the same state. It then fades in while growing to 1.5 times its size
            // over 400 ms. After that it springs back to normal size over another 400 ms, about
            // 800 ms in all.
            this._checkImage.Opacity = 0.0;
            this._checkImage.Scale = 0.0;
            this._checkImage.IsVisible = true;
            await Task.WhenAll(this._checkImage.FadeTo(1.0, 400U), this._checkImage.ScaleTo(1.5, 400U));
            await this._checkImage.ScaleTo(1.0, 400U, Easing.SpringOut);
        }
    }
}
