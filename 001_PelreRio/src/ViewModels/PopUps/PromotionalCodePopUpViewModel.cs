/*
 * Backs a pop-up where the user types a promotional code and asks for it to be checked.
 * VerifyCouponCommad runs VerifyPromotionalCode, which asks ICardService whether the current
 * PromotianalCode is valid while a loading dialog is shown. A valid code is broadcast through
 * MessagingCenter and every pop-up is closed. An invalid one keeps the pop-up open with a red
 * error message. Editing the code hides that message again, so the message only ever refers to the
 * code last checked.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Color = System.Drawing.Color;

namespace PelreRio.ViewModels.PopUps
{
    public class PromotionalCodePopUpViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private string _promotianalCode;
        private readonly IUserDialogs _userDialogs;
        private readonly ICardService _cardService;
        private string _promotionalCodeDescriptionText;
        private Color _promotionalCodeDescriptionColor;
        private bool _showPromotionalCodeDescription;
        private SandboxedCommand goBackCommand;
        private SandboxedCommand verifyCouponCommad;

        public PromotionalCodePopUpViewModel(IUserDialogs userDialogs, ICardService cardService)
        {
            _userDialogs = userDialogs;
            _cardService = cardService;
            // GoBackCommand closes the whole pop-up stack, not only the top page, and
            // VerifyPromotionalCode reuses it after a successful check.
            VerifyCouponCommad = new SandboxedCommand(VerifyPromotionalCode);
            GoBackCommand = new SandboxedCommand(async () =>
            {
                await PopupNavigation.Instance.PopAllAsync();
            });
        }
        public string PromotianalCode
        {
            get => _promotianalCode;
            set
            {
                // Ordinal comparison means only an exact character change counts, so setting the
                // same text again raises no events and leaves the description visible.
                if (string.Equals(_promotianalCode, value, StringComparison.Ordinal))
                {
                    return;
                }
                _promotianalCode = value;
                OnPropertyChanged(nameof(PromotianalCode));
                // Hides any message about an earlier code as soon as the user edits the entry.
                ShowPromotionalCodeDescription = false;
                // An empty property name tells listeners, by the INotifyPropertyChanged
                // convention, that all properties may have changed. Each setter here sends it
                // after the named notification.
                OnPropertyChanged();
            }
        }
        public string PromotionalCodeDescriptionText
        {
            get => _promotionalCodeDescriptionText;
            set
            {
                if (string.Equals(_promotionalCodeDescriptionText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _promotionalCodeDescriptionText = value;
                OnPropertyChanged(nameof(PromotionalCodeDescriptionText));
                OnPropertyChanged();
            }
        }
        public Color PromotionalCodeDescriptionColor
        {
            get => _promotionalCodeDescriptionColor;
            set
            {
                if (_promotionalCodeDescriptionColor == value)
                {
                    return;
                }
                _promotionalCodeDescriptionColor = value;
                OnPropertyChanged(nameof(PromotionalCodeDescriptionColor));
                OnPropertyChanged();
            }
        }
        public bool ShowPromotionalCodeDescription
        {
            get => _showPromotionalCodeDescription;
            set
            {
                if (_showPromotionalCodeDescription == value)
                {
                    return;
                }
                _showPromotionalCodeDescription = value;
                OnPropertyChanged(nameof(ShowPromotionalCodeDescription));
                OnPropertyChanged();
            }
        }

        public SandboxedCommand GoBackCommand
        {
            get => goBackCommand;
            private set
            {
                if (Equals(goBackCommand, value))
                {
                    return;
                }
                goBackCommand = value;
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }

        public SandboxedCommand VerifyCouponCommad
        {
            get => verifyCouponCommad;
            set
            {
                if (Equals(verifyCouponCommad, value))
                {
                    return;
                }
                verifyCouponCommad = value;
                OnPropertyChanged(nameof(VerifyCouponCommad));
            }
        }

        private async Task VerifyPromotionalCode()
        {
            _userDialogs.ShowLoading();
            // PromotianalCode is null if the user never typed anything, and it is passed to the
            // service as it is.
            var isValidCoupon = await _cardService.VerifyPromotionalCode(PromotianalCode);
            // The description is made visible before the result is examined. On success the pop-up
            // closes, so only the failure branch fills in its text and color.
            ShowPromotionalCodeDescription = true;
            _userDialogs.HideLoading();
            if (isValidCoupon)
            {
                // Subscribers registered for this sender type and the "SetPromotionalCode" message
                // receive the verified code as the argument.
                MessagingCenter.Send(this, "SetPromotionalCode", PromotianalCode);
                GoBackCommand.Execute(EventArgs.Empty);
            }
            else
            {
                PromotionalCodeDescriptionText = "Codigo incorrecto";
                PromotionalCodeDescriptionColor = Color.Red;
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName = "")
        {
            // Copying the event to a local keeps the null check and the call on the same handler
            // list, even if the last handler unsubscribes in between.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
