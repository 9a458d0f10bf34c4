/*
 * A PIN-entry page that builds its view model from resolved services and binds it as the page's
 * binding context. Digit buttons add each pressed character to the real PIN and a star to a masked
 * copy. When the shown text reaches four characters the view model's enter command runs
 * automatically. When the view model's interaction signals a wrong PIN, the page shakes the entry
 * frame in red and then clears both strings.
 */
using Acr.UserDialogs;
using PelreRio.ViewModels.Base;
using PelreRio.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelreRio.Services;
using Autofac;
using PelreRio.Interactions;
using System;
using PelreRio.Settings;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : BasePage
    { 
        private readonly ViewModels.ChangePasswordViewModel _vm;

        private IInteraction<WrongPinAction> _interaction;
        /// <summary>
        /// The setter moves the Requested handler from the old interaction to the new one, so only
        /// the current interaction drives the wrong-PIN animation.
        /// </summary>
        public IInteraction<WrongPinAction> Interaction
        {
            get => _interaction;
            set
            {
                // An equal value returns early, so reassigning the same interaction does not add a
                // second handler.
                if (Equals(Interaction, value))
                    return;

                if (_interaction != null)
                    _interaction.Requested -= OnWrongPinEnteredRequested;

                _interaction = value;

                _interaction.Requested += OnWrongPinEnteredRequested;

                OnPropertyChanged();
            }
        }

        public ChangePasswordPage()
        {
            InitializeComponent();

            _vm = new ViewModels.ChangePasswordViewModel(LoggerService,
                TypeLocator.Resolve<IAuthenticationService>(),
                TypeLocator.Resolve<IAppSettings>(),
                TypeLocator.Resolve<IUserDialogs>());
            
            BindingContext = _vm;

            _vm.Title = "ChangePasswordPage";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance; the equality check in the setter keeps repeated visits
            // from stacking subscriptions.
            Interaction = _vm.Interaction;
        }

        private void PinButtonClicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            // The button's text is the digit, and each press adds one star so the mask and the PIN
            // stay the same length: pressing 7 then 3 gives PinCode "73" and FakePinCode "**".
            _vm.PinCode += button.Text;
            _vm.FakePinCode += "*";
        }

        private void PinEntryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var entry = sender as Label;
            // Only Text changes matter; once the text reaches four characters the enter command
            // fires without a separate submit.
            if (e.PropertyName == Label.TextProperty.PropertyName)
            {
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    // The delete button is shown only while there is text to remove.
                    deleteButton.IsVisible = true;
                    if (entry.Text.Length >= 4)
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
            // Trims the on-screen mask and the real PIN by one character each; the mask's TwoWay
            // binding carries the shorter text back to FakePinCode.
            pinEntry.Text = pinEntry.Text.Substring(0, pinEntry.Text.Length - 1);
            _vm.PinCode = _vm.PinCode.Substring(0, _vm.PinCode.Length - 1);
        }

        /// <summary>
        /// Each TranslateTo is awaited, so the shakes run one after another with shrinking offsets
        /// of 15, 10 and 5 units, 50 ms per step.
        /// </summary>
        private async void OnWrongPinEnteredRequested(object sender, ValueEventArgs<WrongPinAction> e)
        {
            pinEntryFrame.BorderColor = Color.Red;
            pinEntry.TextColor = Color.Red;
            await pinEntryFrame.TranslateTo(-15, 0, (uint)50); await pinEntryFrame.TranslateTo(15, 0, (uint)50);
            await pinEntryFrame.TranslateTo(-10, 0, (uint)50); await pinEntryFrame.TranslateTo(10, 0, (uint)50);
            await pinEntryFrame.TranslateTo(-5, 0, (uint)50); await pinEntryFrame.TranslateTo(5, 0, (uint)50);
            // The last step leaves the frame at 5, so it is reset to its resting position.
            pinEntryFrame.TranslationX = 0;
            pinEntry.Text = "";
            _vm.PinCode = string.Empty;
            _vm.FakePinCode = string.Empty;
            pinEntry.TextColor = Color.Black;
            pinEntryFrame.BorderColor = (Color)Application.Current.Resources["ColorPrimaryLight"];
        }
    }
}
