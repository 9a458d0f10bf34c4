/*
 * Shows the user's profile and lets the user edit two of its fields. OnAppearing copies every
 * displayed value from the app settings into bindable properties each time the page appears, so
 * changes made elsewhere show up and unsaved edits made here are overwritten. Only the phone
 * number and the address flow back: their save commands write the current property value into
 * settings, and no other field is written back from this class. GoBackCommand moves one level up
 * the Shell stack.
 */
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class ProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// This settings store is the source for every displayed field and the target of the two
        /// save commands.
        /// </summary>
        private readonly IAppSettings _appSettings;

        private string _userName;
        private string _userEmail;
        private string _userPhoneNumber;
        private string _userIdNumber;
        private string _userAddress;
        private string _profileImage;
        private string _linkedPartner;
        private SandboxedCommand _viewPointsCommand;
        private SandboxedCommand _savePhoneNumberCommand;
        private SandboxedCommand _saveAddressCommand;
        private SandboxedCommand _goBackCommand;

        /// <summary>
        /// The commands are created once here, and their private setters keep bindings on the same
        /// instances.
        /// </summary>
        public ProfileViewModel(ILoggerService loggerService, IAppSettings appSettings) : base(loggerService)
        {
            _appSettings = appSettings;
            SavePhoneNumberCommand = new SandboxedCommand(SavePhoneNumber);
            SaveAddressCommand = new SandboxedCommand(SaveAddress);
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Each assignment raises PropertyChanged only when the stored value differs ordinally
            // from the current one, so appearing again with unchanged settings sends no
            // notifications.
            UserName = _appSettings.UserName;
            UserEmail = _appSettings.UserEmail;
            UserPhoneNumber = _appSettings.UserPhoneNumber;
            UserAddress = _appSettings.UserAddress;
            ProfileImage = _appSettings.ProfilePicture;
            UserIdNumber = _appSettings.UserIdNumber;
            LinkedPartner = _appSettings.LinkedPartner;
        }

        #region Properties
        public string UserName
        { 
            get => _userName;
            set
            {
                if (string.Equals(_userName, value, System.StringComparison.Ordinal))
                    return;

                _userName = value;
                OnPropertyChanged();
            } 
        }

        public string UserEmail
        { 
            get => _userEmail;
            set
            {
                if (string.Equals(_userEmail, value, System.StringComparison.Ordinal))
                    return;

                _userEmail = value;
                OnPropertyChanged();
            } 
        }

        /// <summary>
        /// Editing this property changes only the field. Settings keep the old number until
        /// SavePhoneNumberCommand runs, and the next OnAppearing replaces an unsaved edit with the
        /// stored value.
        /// </summary>
        public string UserPhoneNumber
        { 
            get => _userPhoneNumber; 
            set
            {
                if (string.Equals(_userPhoneNumber, value, System.StringComparison.Ordinal))
                    return;

                _userPhoneNumber = value;
                OnPropertyChanged();
            }
        }

        public string UserIdNumber
        {
            get => _userIdNumber;
            set
            {
                if (string.Equals(_userIdNumber, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _userIdNumber = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Follows the same rule as the phone number: settings change only when SaveAddressCommand
        /// runs, and OnAppearing discards an unsaved edit.
        /// </summary>
        public string UserAddress
        { 
            get => _userAddress; 
            set
            {
                if (string.Equals(_userAddress, value, System.StringComparison.Ordinal))
                    return;

                _userAddress = value;
                OnPropertyChanged();
            } 
        }

        public string ProfileImage
        {
            get => _profileImage;
            set
            {
                if (string.Equals(_profileImage, value, System.StringComparison.Ordinal))
                    return;

                _profileImage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the raw settings value, including an empty string or the literal that
        /// HasLinkedPartner treats as no partner, so a view bound here shows it unfiltered.
        /// </summary>
        public string LinkedPartner
        {
            get => _linkedPartner;
            set
            {
                if (string.Equals(_linkedPartner, value, System.StringComparison.Ordinal))
                    return;

                _linkedPartner = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reads settings directly rather than the LinkedPartner property, and raises no change
        /// notification, so bindings see its value only when they first read it. An empty value or
        /// the literal "PelreRio" counts as no partner.
        /// </summary>
        public bool HasLinkedPartner => !string.IsNullOrEmpty(_appSettings.LinkedPartner) && _appSettings.LinkedPartner != "PelreRio";

        public SandboxedCommand ViewPointsCommand
        {
            get => _viewPointsCommand;
            private set
            {
                if (Equals(_viewPointsCommand, value))
                {
                    return;
                }

                _viewPointsCommand = value;
                OnPropertyChanged();
            }
        }

        public SandboxedCommand SavePhoneNumberCommand
        {
            get => _savePhoneNumberCommand;
            private set
            {
                if (Equals(_savePhoneNumberCommand, value))
                {
                    return;
                }

                _savePhoneNumberCommand = value;
                OnPropertyChanged();
            }
        }

        public SandboxedCommand SaveAddressCommand
        {
            get => _saveAddressCommand;
            private set
            {
                if (Equals(_saveAddressCommand, value))
                {
                    return;
                }

                _saveAddressCommand = value;
                OnPropertyChanged();
            }
        }

        public SandboxedCommand GoBackCommand
        {
            get => _goBackCommand;
            private set
            {
                if (Equals(_goBackCommand, value))
                {
                    return;
                }

                _goBackCommand = value;
                OnPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// ".." is a relative Shell route that goes back one page.
        /// </summary>
        private async Task GoBack()
        {
            await Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// The synchronous write returns a completed task so that it fits the command's
        /// Task-returning delegate. Whatever the property holds, including null or an empty string,
        /// is stored as is.
        /// </summary>
        private Task SavePhoneNumber()
        {
            _appSettings.UserPhoneNumber = UserPhoneNumber;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Uses the same pattern as SavePhoneNumber, for the address.
        /// </summary>
        private Task SaveAddress()
        {
            _appSettings.UserAddress = UserAddress;
            return Task.CompletedTask;
        }
    }
}
