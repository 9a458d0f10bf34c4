/*
 * A PIN lock page builds its own view model from services resolved through TypeLocator and
 * collects digits from keypad buttons into the view model's PinCode, along with a masked copy.
 * When the watched label holds four or more characters, the page runs EnterPinCommand. On each
 * appearance the page subscribes to the view model's Interaction. A wrong-PIN request shakes the
 * entry frame in red, clears the input, restores the colours and can then run LogoutCommand.
 */
using System;
using FreshMvvm;
using PelreRio.Languages;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.SecureRepository;
using PelreRio.ViewModels.Base;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using PelreRio.ViewModels;
using System.ComponentModel;
using PelreRio.Interactions;

namespace PelreRio.Views
{
    public partial class PinBlockPage : BasePage
    {
        private readonly PinBlockViewModel _vm;
        private IInteraction<WrongPinAction> _interaction;

        public IInteraction<WrongPinAction> Interaction
        {
            get { return _interaction; }
            set
            {
                // The same interaction is assigned again on every OnAppearing, so this early
                // return keeps the handler from being attached twice.
                if (object.Equals(Interaction, value))
                    return;
                if (_interaction != null)
                    _interaction.Requested -= OnWrongPinEnteredRequested;
                _interaction = value;
                _interaction.Requested += OnWrongPinEnteredRequested;
                OnPropertyChanged(nameof(Interaction));
            }
        }

        public PinBlockPage()
        {
            InitializeComponent();
            _vm = new PinBlockViewModel(LoggerService, TypeLocator.Resolve<IAuthenticationService>(),
                TypeLocator.Resolve<IAppSettings>(),
                TypeLocator.Resolve<ISecureStorageRepository>(),
                TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>());
            BindingContext = _vm;
            _vm.Title = nameof(PinBlockPage);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Interaction = _vm.Interaction;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page cannot be left this way.
            return true;
        }

        void PinButtonClicked(object sender, EventArgs e)
        {
            // The digit comes from the pressed button's own text, and FakePinCode gains one
            // asterisk per press.
            _vm.PinCode = _vm.PinCode + (sender as Button).Text;
            _vm.FakePinCode += "*";
        }     

        void PinEntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = sender as Label;
            if (e.PropertyName == Label.TextProperty.PropertyName)
            {
                if (!string.IsNullOrEmpty(vm.Text))
                {
                    deleteButton.IsVisible = true;
                    // For example, the fourth digit makes the text length 4, which submits the PIN
                    // without a separate confirm step.
                    if(vm.Text.Length >= 4)
                        _vm.EnterPinCommand.Execute(null);
                }
                else
                {
                    deleteButton.IsVisible = false;
                }
                    
            }
        }

        async void OnWrongPinEnteredRequested(object sender, ValueEventArgs<WrongPinAction> e)
        {
            // Each step lasts 50 ms, so the six moves take about 300 ms while the swing shrinks
            // from 15 to 10 to 5.
            uint timeout = 50;
            pinEntryFrame.BorderColor = Xamarin.Forms.Color.Red;
            pinEntry.TextColor = Xamarin.Forms.Color.Red;
            await pinEntryFrame.TranslateTo(-15, 0, timeout);
            await pinEntryFrame.TranslateTo(15, 0, timeout);
            await pinEntryFrame.TranslateTo(-10, 0, timeout);
            await pinEntryFrame.TranslateTo(10, 0, timeout);
            await pinEntryFrame.TranslateTo(-5, 0, timeout);
            await pinEntryFrame.TranslateTo(5, 0, timeout);
            // The frame is forced back to zero offset after the last move.
            pinEntryFrame.TranslationX = 0;

            pinEntry.Text = string.Empty;
            _vm.PinCode = string.Empty;
            pinEntry.TextColor = Xamarin.Forms.Color.Black;
            pinEntryFrame.BorderColor = (Xamarin.Forms.Color)Application.Current.Resources["ColorPrimaryLight"];
            // Logout runs only after the entry has been reset.
            if (e.Value.Logout)
                _vm.LogoutCommand.Execute(null);
        }

        private void DeleteButtonTapped(object sender, EventArgs e)
        {
            // One trailing character is dropped from both the shown text and the PIN, keeping the
            // two the same length.
            pinEntry.Text = pinEntry.Text.Substring(0, pinEntry.Text.Length - 1);
            _vm.PinCode = _vm.PinCode.Substring(0, _vm.PinCode.Length - 1);
        }
    }
}
