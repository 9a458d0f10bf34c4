/*
 * Code-behind for a PIN screen where the user enters digits on on-screen buttons. Each tap appends
 * the digit to the view model's PinCode and an asterisk to FakePinCode. When the entry label's
 * text reaches four characters, the view model's EnterPinCommand runs. OnAppearing sets the texts
 * according to whether a PIN already exists and subscribes to the view model's wrong-PIN
 * interaction. That interaction shakes the entry in red and then clears both codes.
 */
using System;
using System.ComponentModel;
using Acr.UserDialogs;
using PelreRio.Languages;
using PelreRio.Interactions;
using PelreRio.SecureRepository;
using PelreRio.Settings;
using PelreRio.ViewModels;
using PelreRio.ViewModels.Base;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    public partial class CreateOrChangePinPage : BasePage
    {
        private readonly CreateOrChangePinViewModel _vm;

        public IInteraction<WrongPinAction> Interaction
        {
            get => _interaction;
            set
            {
                // Skipping an equal value keeps OnAppearing, which reassigns the same interaction
                // each time the page shows, from adding a second handler.
                if (Equals(Interaction, value))
                {
                    return;
                }
                // Unhooking the previous interaction stops a replaced one from still triggering
                // this page's animation.
                if (_interaction != null)
                {
                    _interaction.Requested -= OnWrongPinEnteredRequested;
                }
                _interaction = value;
                _interaction.Requested += OnWrongPinEnteredRequested;
                OnPropertyChanged();
            }
        }

        private IInteraction<WrongPinAction> _interaction;

        public CreateOrChangePinPage()
        {
            InitializeComponent();
            _vm = new CreateOrChangePinViewModel(LoggerService, TypeLocator.Resolve<IAppSettings>(),
                TypeLocator.Resolve<ISecureStorageRepository>(), TypeLocator.Resolve<IUserDialogs>());
            BindingContext = _vm;
            _vm.Title = nameof(CreateOrChangePinPage);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            titleLabel.Text = _vm.IsPinSet ? AppResources.YouCanChangeYourPinForANewOneHereRememberThatThePinIs_ : AppResources.CreateAFourDigitNumericPinToProtectYourPelreRioAccountItWillBeRequired_;
            createOrChangePinButton.Text = _vm.IsPinSet ? AppResources.ChangePin : AppResources.CreatePin;
            Interaction = _vm.Interaction;
        }

        void PinButtonClicked(object sender, EventArgs e)
        {
            // The sender must be a Button whose Text is the digit; otherwise the cast yields null
            // and reading Text throws.
            _vm.PinCode += (sender as Button).Text;
            _vm.FakePinCode += "*";
        }

        private void PinEntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var pinEntryLabel = sender as Label;
            if (e.PropertyName == Label.TextProperty.PropertyName)
            {
                if (!string.IsNullOrEmpty(pinEntryLabel.Text))
                {
                    deleteButton.IsVisible = true;
                    // At four characters, for example "****", the command runs; any further text
                    // change while the length is still four or more runs it again.
                    if (pinEntryLabel.Text.Length >= 4)
                    {
                        _vm.EnterPinCommand.Execute(null);
                    }
                }
                else
                {
                    deleteButton.IsVisible = false;
                }
            }
        }

        private void DeleteButtonTapped(object sender, EventArgs e)
        {
            // The label and PinCode are each trimmed by one character, so both must be non-empty
            // here; the delete button is visible only while the label text is non-empty.
            pinEntry.Text = pinEntry.Text.Substring(0, pinEntry.Text.Length - 1);
            _vm.PinCode = _vm.PinCode.Substring(0, _vm.PinCode.Length - 1);
        }

        private async void OnWrongPinEnteredRequested(object sender, ValueEventArgs<WrongPinAction> e)
        {
            pinEntryFrame.BorderColor = Color.Red;
            pinEntry.TextColor = Color.Red;
            // Six 50 ms moves of shrinking amplitude (15, 10, 5 units) make a shake of about 300
            // ms.
            uint timeout = 50;
            await pinEntryFrame.TranslateTo(-15, 0, timeout);
            await pinEntryFrame.TranslateTo(15, 0, timeout);
            await pinEntryFrame.TranslateTo(-10, 0, timeout);
            await pinEntryFrame.TranslateTo(10, 0, timeout);
            await pinEntryFrame.TranslateTo(-5, 0, timeout);
            await pinEntryFrame.TranslateTo(5, 0, timeout);
            pinEntryFrame.TranslationX = 0;
            // Clearing the label raises PinEntryPropertyChanged, which hides the delete button.
            pinEntry.Text = "";
            _vm.PinCode = string.Empty;
            _vm.FakePinCode = string.Empty;
            pinEntry.TextColor = Color.Black;
            pinEntryFrame.BorderColor = (Color)Application.Current.Resources["ColorPrimaryLight"];
        }
    }
}
