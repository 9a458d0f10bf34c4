/*
 * Handles the phone verification step of onboarding. It counts down from 60 seconds while a code
 * is expected, lets the user request a new code, and checks the entered code with the onboarding
 * service. Shell query parameters supply the displayed phone number and a JSON-serialized
 * OnboardingRequest. On a valid code, the phone number and the three capture paths from app
 * settings are copied into that request, which is serialized back into app settings before the
 * flow returns to the root and opens the status route. The countdown starts in the constructor,
 * and a generation counter lets only the newest timer change it.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class OnBoardingPhoneVerificationViewModel : BaseViewModel, IQueryAttributable
    {
        private readonly IOnBoardingService _onBoardingService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private string _verificationCode;
        private string _phoneNumber;
        private bool _waitingForCode;

        public int TimerSecondsRemaining
        {
            get
            {
                return timerSecondsRemaining;
            }
            set
            {
                if (timerSecondsRemaining == value)
                {
                    return;
                }
                timerSecondsRemaining = value;
                OnPropertyChanged(nameof(TimerSecondsRemaining));
                OnPropertyChanged("");
            }
        }
        /// <summary>
        /// Starts at 60, so the first countdown, begun in the constructor, lasts one minute;
        /// ResendVerificationCode resets it to the same value.
        /// </summary>
        private int timerSecondsRemaining = 60;
        /// <summary>
        /// Incremented by each StartTimer call. A timer callback compares its captured value with
        /// this field and stops once a newer timer has started.
        /// </summary>
        private int _timerGeneration;

        public OnBoardingPhoneVerificationViewModel(
            ILoggerService loggerService,
            IOnBoardingService onBoardingService,
            IAppSettings appSettings,
            IUserDialogs userDialogs) : base(loggerService)
        {
            _onBoardingService = onBoardingService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;

            ResendVerificationCodeCommand = new SandboxedCommand(ResendVerificationCode);
            VerifyCodeCommand = new SandboxedCommand(VerifyCode);
            GoBackCommand = new SandboxedCommand(GoBack);

            _appSettings.IsFromOverlay = true;
            StartTimer();
        }

        public void ApplyQueryAttributes(System.Collections.Generic.IDictionary<string, string> query)
        {
            PhoneNumber = HttpUtility.UrlDecode(query["phoneNumber"]);
            // Both keys must be present. The OnboardingObject value is URL-decoded and then parsed
            // as JSON, and VerifyCode later writes into the resulting object, so it must not
            // deserialize to null.
            OnboardingObject = JsonConvert.DeserializeObject<OnboardingRequest>(HttpUtility.UrlDecode(query["OnboardingObject"]));
        }

        public string VerificationCode
        {
            get
            {
                return _verificationCode;
            }
            set
            {
                if (String.Equals(_verificationCode, value, StringComparison.Ordinal))
                {
                    return;
                }
                _verificationCode = value;
                OnPropertyChanged(nameof(VerificationCode));
                OnPropertyChanged("");
            }
        }

        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                if (string.Equals(_phoneNumber, value, StringComparison.Ordinal))
                {
                    return;
                }
                _phoneNumber = value;
                OnPropertyChanged(nameof(PhoneNumber));
            }
        }

        public bool WaitingForCode
        {
            get
            {
                return _waitingForCode;
            }
            set
            {
                if (_waitingForCode == value)
                {
                    return;
                }
                _waitingForCode = value;
                OnPropertyChanged(nameof(WaitingForCode));
                OnPropertyChanged("");
            }
        }

        private SandboxedCommand _verifyCodeCommand;
        public SandboxedCommand VerifyCodeCommand
        {
            get
            {
                return _verifyCodeCommand;
            }
            private set
            {
                if (Equals(_verifyCodeCommand, value))
                {
                    return;
                }
                _verifyCodeCommand = value;
                OnPropertyChanged();
            }
        }

        private SandboxedCommand _resendVerificationCodeCommand;
        public SandboxedCommand ResendVerificationCodeCommand
        {
            get
            {
                return _resendVerificationCodeCommand;
            }
            private set
            {
                if (Equals(_resendVerificationCodeCommand, value))
                {
                    return;
                }
                _resendVerificationCodeCommand = value;
                OnPropertyChanged();
            }
        }

        private SandboxedCommand _goBackCommand;
        public SandboxedCommand GoBackCommand
        {
            get
            {
                return _goBackCommand;
            }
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

        private OnboardingRequest _onboardingObject;
        public OnboardingRequest OnboardingObject
        {
            get
            {
                return _onboardingObject;
            }
            set
            {
                if (Equals(_onboardingObject, value))
                {
                    return;
                }
                _onboardingObject = value;
                OnPropertyChanged();
            }
        }

        private async Task ResendVerificationCode()
        {
            _userDialogs.ShowLoading();

            // The request uses the phone number and user id kept in app settings, not the
            // PhoneNumber bound on this screen.
            var phoneVerificationRequest = new PhoneVerificationRequest
            {
                PhoneNumber = _appSettings.UserPhoneNumber,
                UserId = _appSettings.UserId
            };

            await _onBoardingService.SendPhoneVerificationCodeAsync(phoneVerificationRequest);

            // Reset before restarting, so the first tick of the new timer shows 59 rather than
            // continuing from the old count.
            TimerSecondsRemaining = 60;
            WaitingForCode = true;
            // A timer still running from before stops at its next tick, so only the new timer
            // decrements the counter.
            StartTimer();

            _userDialogs.HideLoading();
            _userDialogs.Alert(AppResources.WeSendYouAnewCodeToVerify, AppResources.ApplicationName, AppResources.Accept);
        }

        private async Task VerifyCode()
        {
            // Null or empty input is rejected locally with an alert and never reaches the service.
            if (string.IsNullOrEmpty(VerificationCode))
            {
                _userDialogs.Alert(AppResources.YouNeedToCompleteTheCodeToContinue, AppResources.ApplicationName, AppResources.Accept);
                return;
            }

            var phoneVerificationRequest = new PhoneVerificationRequest
            {
                PhoneNumber = _appSettings.UserPhoneNumber,
                UserId = _appSettings.UserId,
                VerificationNumber = VerificationCode
            };

            var isValidCode = await CheckCode(phoneVerificationRequest);

            // An invalid code leaves PhoneNumber untouched, so a later retry does not add a second
            // plus sign.
            if (!isValidCode)
            {
                return;
            }

            // Normalizes the number, for example 34 600 111 222 becomes +34 600 111 222 and then
            // +34600111222.
            PhoneNumber = "+" + PhoneNumber;
            PhoneNumber = PhoneNumber.Replace(" ", "");

            OnboardingObject.PhoneNumber = PhoneNumber;
            OnboardingObject.FrontIdentifierFilePath = _appSettings.PathDniFront;
            OnboardingObject.BackIdentifierFilePath = _appSettings.PathDniRear;
            OnboardingObject.SelfiePictureFilePath = _appSettings.PathLifeProof;

            // The updated request, holding the phone number and the front, back and selfie paths,
            // is stored as JSON in app settings along with the flag marking the user data as
            // checked.
            _appSettings.OnboardingObject = JsonConvert.SerializeObject(OnboardingObject);
            _appSettings.IsUsrDataChecked = true;

            // Pops back to the root page first, so the status route opens from there instead of
            // above the onboarding pages.
            await Shell.Current.Navigation.PopToRootAsync(true);
            await Shell.Current.GoToAsync($"/onboarding_status");
        }

        /// <summary>
        /// Shows a loading dialog around the service call. On a rejected code it awaits the alert
        /// before returning false, so VerifyCode stops only after the user dismisses it.
        /// </summary>
        private async Task<bool> CheckCode(PhoneVerificationRequest phoneVerificationRequest)
        {
            _userDialogs.ShowLoading();
            var successful = await _onBoardingService.VerifyPhoneAsync(phoneVerificationRequest);
            _userDialogs.HideLoading();

            if (!successful)
            {
                await _userDialogs.AlertAsync(AppResources.TheEnteredCodeIsIncorrect, AppResources.ApplicationName, AppResources.Accept);
                return false;
            }

            return true;
        }

        private async Task GoBack()
        {
            await Shell.Current.GoToAsync("..");
        }

        private void StartTimer()
        {
            var generation = ++_timerGeneration;
            Device.StartTimer(
                TimeSpan.FromSeconds(1),
                () =>
                {
                    // Returning false stops this Xamarin.Forms timer, which is how older timers
                    // end after a restart.
                    if (generation != _timerGeneration)
                    {
                        return false;
                    }

                    // Ticks once per second: starting from 60, the first tick sets 59 and the
                    // sixtieth sets 0.
                    TimerSecondsRemaining--;

                    if (TimerSecondsRemaining == 0)
                    {
                        // At zero, WaitingForCode turns false and the timer stops, so this path
                        // never takes the count below zero.
                        WaitingForCode = false;
                        return false;
                    }

                    // Each remaining tick keeps WaitingForCode true, which also covers the first
                    // countdown started from the constructor, where nothing else sets it.
                    WaitingForCode = true;
                    return true;
                });
        }
    }
}
