/*
 * Drives the sign-in page: email-and-password login, plus sign-up through Facebook, Google or
 * Apple. Social sign-ups store the returned account in IAppSettings, broadcast LoginCompleted
 * through MessagingCenter, and navigate to biometric registration when fingerprint authentication
 * is available, otherwise to PIN creation. Facebook and Google answer through events on shared
 * client objects, so each flow subscribes a handler just before starting its login, and the
 * handler removes itself on its first call. A password login whose email is still pending goes to
 * the email confirmation page instead of being marked logged in.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Extensions;
using PelreRio.Helpers;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Sandbox;
using PelreRio.SecureRepository;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Newtonsoft.Json;
using Plugin.FacebookClient;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using Refit;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IFacebookClient _facebookService;
        private IGoogleClientManager _googleService;
        private readonly IAppSettings _appSettings;
        private readonly ISecureStorageRepository _secureStorageRepository;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Not injected. RegisterWithApple fetches it from DependencyService when it runs, so it
        /// stays null until the first Apple sign-in attempt.
        /// </summary>
        IAppleSignInService _appleSignInService;

        private string email;
        private string password;
        SandboxedCommand loginCommand;
        SandboxedCommand registerCommand;
        SandboxedCommand recoverPasswordCommand;
        SandboxedCommand registerWithFacebookCommand;
        SandboxedCommand registerWithGoogleCommand;
        SandboxedCommand registerWithAppleCommand;

        public LoginViewModel(ILoggerService loggerService, IAuthenticationService authenticationService, IFacebookClient facebookService,
            IGoogleClientManager googleService, IAppSettings appSettings, ISecureStorageRepository secureStorageRepository, IUserDialogs userDialogs) : base(loggerService)
        {
            _authenticationService = authenticationService;
            _facebookService = facebookService;
            _googleService = googleService;
            _appSettings = appSettings;
            _secureStorageRepository = secureStorageRepository;
            _userDialogs = userDialogs;
            LoginCommand = new SandboxedCommand(Login);
            RegisterCommand = new SandboxedCommand(Register);
            RecoverPasswordCommand = new SandboxedCommand(RecoverPassword);
            RegisterWithFacebookCommand = new SandboxedCommand(RegisterWithFacebook);
            RegisterWithGoogleCommand = new SandboxedCommand(RegisterWithGoogle);
            RegisterWithAppleCommand = new SandboxedCommand(RegisterWithApple);
        }

        #region -- Public properties --
        public string Email
        {
            get => email;
            set
            {
                if (string.Equals(email, value, StringComparison.Ordinal))
                {
                    return;
                }

                email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string Password
        {
            get => password;
            set
            {
                if (string.Equals(password, value, StringComparison.Ordinal))
                {
                    return;
                }

                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// False until RegisterWithApple has fetched the service, because the null-conditional
        /// yields null and ?? turns that into false.
        /// </summary>
        public bool IsAppleSignInAvailable => _appleSignInService?.IsAvailable ?? false;

        public SandboxedCommand LoginCommand
        {
            get => loginCommand;
            private set
            {
                if (Equals(loginCommand, value))
                {
                    return;
                }

                loginCommand = value;
                OnPropertyChanged(nameof(LoginCommand));
            }
        }

        public SandboxedCommand RegisterCommand
        {
            get => registerCommand;
            private set
            {
                if (Equals(registerCommand, value))
                {
                    return;
                }

                registerCommand = value;
                OnPropertyChanged(nameof(RegisterCommand));
            }
        }
        public SandboxedCommand RecoverPasswordCommand
        {
            get => recoverPasswordCommand;
            private set
            {
                if (Equals(recoverPasswordCommand, value))
                {
                    return;
                }

                recoverPasswordCommand = value;
                OnPropertyChanged(nameof(RecoverPasswordCommand));
            }
        }
        public SandboxedCommand RegisterWithFacebookCommand
        {
            get => registerWithFacebookCommand;
            private set
            {
                if (Equals(registerWithFacebookCommand, value))
                {
                    return;
                }

                registerWithFacebookCommand = value;
                OnPropertyChanged(nameof(RegisterWithFacebookCommand));
            }
        }
        public SandboxedCommand RegisterWithGoogleCommand
        {
            get => registerWithGoogleCommand;
            private set
            {
                if (Equals(registerWithGoogleCommand, value))
                {
                    return;
                }

                registerWithGoogleCommand = value;
                OnPropertyChanged(nameof(RegisterWithGoogleCommand));
            }
        }
        public SandboxedCommand RegisterWithAppleCommand
        {
            get => registerWithAppleCommand;
            private set
            {
                if (Equals(registerWithAppleCommand, value))
                {
                    return;
                }

                registerWithAppleCommand = value;
                OnPropertyChanged(nameof(RegisterWithAppleCommand));
            }
        }
        #endregion

        #region --- Private helpers ---
        private async Task Login()
        {
            // Both fields must be non-empty. Nothing else about them is checked before the service
            // is called.
            if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Password))
            {
                await _dialogService.ShowErrorDialogAsync(AppResources.ApplicationName, AppResources.YouMustCompleteAllTheFields);
                return;
            }

            _userDialogs.ShowLoading();

            SignIn signIn = new SignIn()
            {
                Email = Email,
                Password = Password
            };

            LoginResponse loginResponse = await _authenticationService.LoginAsync(signIn);
            _userDialogs.HideLoading();
            // Broadcast before the email status check, so subscribers hear LoginCompleted even
            // when the account still needs confirmation.
            SendLoginCompletedMessage();
            
            // A pending email confirmation leaves IsLoggedIn untouched and passes the account's
            // email to the confirmation page as the userEmail query parameter.
            if (loginResponse.User.EmailConfirmationStatus == Enums.UserDataVerificationStatus.Pending)
            {
                await Shell.Current.GoToAsync($"/email_confirmation?userEmail={loginResponse.User.Email}");
            }
            else
            {
                // IsLoggedIn is the only setting written on this path; the user id, name and
                // picture are not stored here.
                _appSettings.IsLoggedIn = true;

                if (await Plugin.Fingerprint.CrossFingerprint.Current.IsAvailableAsync())
                {
                    await Shell.Current.GoToAsync("/register_biometric");
                }
                else
                {
                    await Shell.Current.GoToAsync("/pin_creation?isFromBiometric=false");
                }
            }
        }

        private async Task RegisterWithFacebook()
        {
            // Raised before the Facebook login UI opens.
            _appSettings.IsFromOverlay = true;
            _userDialogs.ShowLoading();
            // An existing session is ended first, so the request below starts from a logged-out
            // client.
            if (_facebookService.IsLoggedIn)
            {
                _facebookService.Logout();
            }

            // Declared as null first so the lambda can refer to its own variable and unsubscribe
            // itself.
            EventHandler<FBEventArgs<string>> userDataDelegate = null;
            userDataDelegate = async (object sender, FBEventArgs<string> e) =>
            {
                switch (e.Status)
                {
                    case FacebookActionStatus.Completed:
                        // e.Data holds JSON for the fields requested below (email, first_name,
                        // last_name, picture). The picture URL is read from its nested Data
                        // object.
                        FacebookProfile facebookProfile = JsonConvert.DeserializeObject<FacebookProfile>(e.Data);

                        SignUp signUp = new SignUp()
                        {
                            Name = facebookProfile.FirstName,
                            LastName = facebookProfile.LastName,
                            Password = facebookProfile.Email,
                            Email = facebookProfile.Email,
                            ProfilePicture = facebookProfile.Picture.Data.Url,
                            IsFromSocialNetwork = true
                        };

                        // The Facebook profile is sent as a sign-up. The returned user supplies
                        // the id, name and email, while the picture stored below comes from the
                        // sign-up request.
                        LoginResponse response = await _authenticationService.SignUpAsync(signUp);

                        _appSettings.UserId = response.User.Id;
                        // Name and last name are joined with one space; for example, Name "A" and
                        // LastName "B" give "A B".
                        _appSettings.UserName = $"{response.User.Name} {response.User.LastName}";
                        _appSettings.UserEmail = response.User.Email;
                        _appSettings.ProfilePicture = signUp.ProfilePicture;
                        _appSettings.IsLoggedIn = true;
                        _appSettings.IsFromSocialNetwork = true;
                        SendLoginCompletedMessage();
                        // The loading indicator shown at the start of RegisterWithFacebook is
                        // hidden here, on the completed path.
                        _userDialogs.HideLoading();

                        if (await Plugin.Fingerprint.CrossFingerprint.Current.IsAvailableAsync())
                        {
                            await Shell.Current.GoToAsync("/register_biometric");
                        }
                        else
                        {
                            await Shell.Current.GoToAsync("/pin_creation?isFromBiometric=false");
                        }

                        break;

                    case FacebookActionStatus.Canceled:
                        // Canceled, Error and Unauthorized each show a fixed English alert and
                        // store nothing.
                        await _userDialogs.AlertAsync("Canceled", "Facebook Auth", "OK");
                        break;

                    case FacebookActionStatus.Error:
                        await _userDialogs.AlertAsync("Error", "Facebook Auth", "OK");
                        break;

                    case FacebookActionStatus.Unauthorized:
                        await _userDialogs.AlertAsync("Unauthorized", "Facebook Auth", "OK");
                        break;
                }

                // Runs after every status, including ones no case lists, so the handler handles
                // one OnUserData event and then detaches.
                _facebookService.OnUserData -= userDataDelegate;
            };

            // Subscribed before the request starts, so a result raised while RequestUserDataAsync
            // runs is not missed.
            _facebookService.OnUserData += userDataDelegate;
            var requestedData = new[] { "email", "first_name", "last_name", "picture" };
            var permissions = new[] { "email", "public_profile" };

            await _facebookService.RequestUserDataAsync(requestedData, permissions);
        }

        private async Task RegisterWithGoogle()
        {
            _userDialogs.ShowLoading();

            // A non-empty AccessToken is treated as an existing session and ended before
            // LoginAsync.
            if (!string.IsNullOrEmpty(_googleService.AccessToken))
            {
                _googleService.Logout();
            }
            // Subscribed per sign-in, as for Facebook: the client is a singleton that outlives this
            // view model, so a login page built later must not leave this one answering too.
            _googleService.OnLogin += FinishGoogleLogIn;
            await _googleService.LoginAsync();
        }

        /// <summary>
        /// Shared tail of the Google flow. It signs up with the profile, stores the returned user
        /// (including its ProfilePicture) in settings, broadcasts LoginCompleted, hides the loading
        /// indicator shown by RegisterWithGoogle and navigates on.
        /// </summary>
        private async Task CheckRegisteredPassword(SignUp signUp)
        {
            LoginResponse response = await _authenticationService.SignUpAsync(signUp);

            _appSettings.UserId = response.User.Id;
            _appSettings.UserName = $"{response.User.Name} {response.User.LastName}";
            _appSettings.UserEmail = response.User.Email;
            _appSettings.ProfilePicture = response.User.ProfilePicture;
            _appSettings.IsLoggedIn = true;
            _appSettings.IsFromSocialNetwork = true;
            SendLoginCompletedMessage();
            _userDialogs.HideLoading();

            if (await Plugin.Fingerprint.CrossFingerprint.Current.IsAvailableAsync())
            {
                await Shell.Current.GoToAsync("/register_biometric");
            }
            else
            {
                await Shell.Current.GoToAsync("/pin_creation?isFromBiometric=false");
            }
        }

        private async Task RegisterWithApple()
        {
            _appSettings.IsFromOverlay = true;
            _userDialogs.ShowLoading();
            // Resolved from DependencyService on every attempt. IsAppleSignInAvailable depends on
            // this assignment.
            _appleSignInService = DependencyService.Get<IAppleSignInService>();
            // A null account is treated as a cancelled sign-in and goes to the else branch.
            AppleAccount appleAccount = await _appleSignInService.SignInAsync();

            if (appleAccount != null)
            {
                // The Apple user id is written to secure storage before the sign-up call.
                await _secureStorageRepository.SetAppleUserId(appleAccount.UserId);
                // AppleMail is overwritten only by a non-empty email, so a sign-in that returns no
                // email reuses the address stored by an earlier one. That stored value, not
                // appleAccount.Email, goes into the sign-up Email.
                if (!string.IsNullOrEmpty(appleAccount.Email))
                {
                    _appSettings.AppleMail = appleAccount.Email;
                }

                SignUp signUp = new SignUp()
                {
                    Name = appleAccount.Name,
                    LastName = appleAccount.LastName,
                    Password = appleAccount.Email,
                    Email = _appSettings.AppleMail,
                    AppleSignInUserId = appleAccount.UserId,
                    IsFromSocialNetwork = true,
                    IsFromAppleSignIn = true
                };

                LoginResponse response = await _authenticationService.SignUpAsync(signUp, true);

                _appSettings.UserId = response.User.Id;
                // Only Name is stored, with null replaced by an empty string. The Facebook and
                // Google paths instead join name and last name.
                _appSettings.UserName = response.User.Name ?? "";
                _appSettings.UserEmail = response.User.Email;
                _appSettings.ProfilePicture = response.User.ProfilePicture;
                _appSettings.IsLoggedIn = true;
                // IsLoggedInWithApple marks this session as Apple-based, on top of the shared
                // social flags.
                _appSettings.IsLoggedInWithApple = true;
                _appSettings.IsFromSocialNetwork = true;
                SendLoginCompletedMessage();
                _userDialogs.HideLoading();

                if (await Plugin.Fingerprint.CrossFingerprint.Current.IsAvailableAsync())
                {
                    await Shell.Current.GoToAsync("/register_biometric");
                }
                else
                {
                    await Shell.Current.GoToAsync("/pin_creation?isFromBiometric=false");
                }
            }
            else
            {
                _userDialogs.HideLoading();
                await _userDialogs.AlertAsync("Canceled", "Apple SignIn", "OK");
            }

            // Reached after both the success branch and the cancel branch.
            _appSettings.IsFromOverlay = false;
        }

        private async Task Register()
        {
            // A relative route name pushes a page onto the current Shell stack, leaving the login
            // page beneath it. RecoverPassword does the same.
            await Shell.Current.GoToAsync("register");
        }
        private async Task RecoverPassword()
        {
            await Shell.Current.GoToAsync("password_recover");
        }

        private void SendLoginCompletedMessage()
        {
            // Sent with BaseViewModel as the sender type, so only subscribers registered for
            // BaseViewModel and the "LoginCompleted" message receive it.
            MessagingCenter.Send<BaseViewModel>(this, "LoginCompleted");
        }

        #region ---- Google AUTH -----

        /// <summary>
        /// async void because it is an event handler. It detaches itself first, so each LoginAsync
        /// call is handled once, and a later sign-in subscribes again.
        /// </summary>
        private async void FinishGoogleLogIn(object sender, GoogleClientResultEventArgs<GoogleUser> e)
        {
            _googleService.OnLogin -= FinishGoogleLogIn;

            // Only a completed sign-in goes on under the loading shown by RegisterWithGoogle.
            if (e.Status != GoogleActionStatus.Completed)
                _userDialogs.HideLoading();

            switch (e.Status)
            {
                case GoogleActionStatus.Completed:
                    var googleProfile = JsonConvert.SerializeObject(e.Data);

                    // Google's given and family names map to Name and LastName, and the picture
                    // Uri is stored as its absolute string.
                    SignUp signUp = new SignUp()
                    {
                        Name = e.Data.GivenName,
                        LastName = e.Data.FamilyName,
                        Password = e.Data.Email,
                        Email = e.Data.Email,
                        ProfilePicture = e.Data.Picture.AbsoluteUri,
                        IsFromSocialNetwork = true
                    };

                    // The sign-up runs as a SandboxedNotifyTask held in LoadTask instead of being
                    // awaited inside this async void handler.
                    LoadTask = SandboxedNotifyTask.Create(() => CheckRegisteredPassword(signUp));

                    break;
                case GoogleActionStatus.Canceled:
                    // For any status other than Completed, the loading indicator was already
                    // hidden above, so only the alert remains.
                    await _userDialogs.AlertAsync("Canceled", "Google Auth", "OK");
                    break;
                case GoogleActionStatus.Error:
                    await _userDialogs.AlertAsync("Error", "Google Auth", "OK");
                    break;
                case GoogleActionStatus.Unauthorized:
                    await _userDialogs.AlertAsync("Unauthorized", "Google Auth", "OK");
                    break;
            }
        }
        #endregion
        #endregion
    }
}
