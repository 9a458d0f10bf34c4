/*
 * Tracks the user's progress through four onboarding steps (user data, document front, document
 * rear and life proof) and submits the three photos for validation. The checked flags, rejected
 * flags and rejection messages are stored in IAppSettings. OnAppearing copies them into bindable
 * properties each time the page shows, and SendToValidate writes any rejection to both places so
 * that this page and later visits agree. NextCommand opens a step only when the earlier steps are
 * checked and the camera can be used. SendToValidateCommand checks that all steps are done, sends
 * the photo paths to IOnBoardingService.ValidateAsync while loading messages rotate, and then
 * either marks rejected photos or registers the user and moves on.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Newtonsoft.Json;
using Plugin.Media;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels.OnBoarding
{
    public class OnBoardingStatusViewModel : BaseViewModel
    {
        private readonly IOnBoardingService _onBoardingService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// These backing fields are filled from IAppSettings in OnAppearing, not in the
        /// constructor, so they stay false or null until the page first appears.
        /// </summary>
        private bool _dniFrontChecked;
        private bool _dniFrontRejected;
        private string _dniFrontRejectedMessage;
        private bool _dniRearChecked;
        private bool _dniRearRejected;
        private string _dniRearRejectedMessage;
        private bool _lifeProofChecked;
        private bool _lifeProofRejected;
        private string _lifeProofRejectedMessage;
        private bool _usrDataChecked;
        private SandboxedCommand<string> _nextCommand;
        private SandboxedCommand _goBackCommand;
        private SandboxedCommand _sendToValidateCommand;

        public OnBoardingStatusViewModel(ILoggerService loggerService, IAppSettings appSettings,
            IUserDialogs userDialogs, IOnBoardingService onBoardingService) : base(loggerService)
        {
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            _onBoardingService = onBoardingService;
            // The view passes the step name as the command parameter; NextClicked lists the
            // accepted values.
            NextCommand = new SandboxedCommand<string>((param) => NextClicked(param));
            GoBackCommand = new SandboxedCommand(GoBack);
            // The can-execute delegate disables submission while IsBusy is set, and the work
            // itself runs through the base class's Execute.
            SendToValidateCommand = new SandboxedCommand(async () => await Execute(SendToValidate),
                () => { return !IsBusy; });
        }

        /// <summary>
        /// Every flag and message is reloaded each time the page appears, so a step finished or a
        /// photo rejected on another page shows when the user comes back here.
        /// </summary>
        public override void OnAppearing()
        {
            DniFrontChecked = _appSettings.IsDniFrontChecked;
            DniRearChecked = _appSettings.IsDniRearChecked;
            LifeProofChecked = _appSettings.IsLifeProofChecked;
            DniFrontRejected = _appSettings.IsDniFrontRejected;
            DniRearRejected = _appSettings.IsDniRearRejected;
            LifeProofRejected = _appSettings.IsLifeProofRejected;
            DniFrontRejectedMessage = _appSettings.DniFrontRejectedMessage;
            DniRearRejectedMessage = _appSettings.DniRearRejectedMessage;
            LifeProofRejectedMessage = _appSettings.LifeProofRejectedMessage;
            UsrDataChecked = _appSettings.IsUsrDataChecked;
            // NextClicked sets this back to true before it leaves this page for a step page.
            App.IsDoingOnBoarding = false;
        }

        /// <summary>
        /// Each property setter below returns early when the value is unchanged, so bindings are
        /// notified only of real changes. The string setters compare ordinally, so a change in
        /// letter case alone still raises a notification.
        /// </summary>
        public bool DniFrontChecked
        {
            get => _dniFrontChecked;
            set
            {
                if (_dniFrontChecked == value)
                {
                    return;
                }

                _dniFrontChecked = value;
                OnPropertyChanged();
            }
        }

        public bool DniFrontRejected
        {
            get => _dniFrontRejected;
            set
            {
                if (_dniFrontRejected == value)
                {
                    return;
                }

                _dniFrontRejected = value;
                OnPropertyChanged();
            }
        }


        public string DniFrontRejectedMessage
        {
            get => _dniFrontRejectedMessage;
            set
            {
                if (string.Equals(_dniFrontRejectedMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _dniFrontRejectedMessage = value;
                OnPropertyChanged();
            }
        }

        public bool DniRearChecked
        {
            get => _dniRearChecked;
            set
            {
                if (_dniRearChecked == value)
                {
                    return;
                }

                _dniRearChecked = value;
                OnPropertyChanged();
            }
        }

        public bool DniRearRejected
        {
            get => _dniRearRejected;
            set
            {
                if (_dniRearRejected == value)
                {
                    return;
                }

                _dniRearRejected = value;
                OnPropertyChanged();
            }
        }

        public string DniRearRejectedMessage
        {
            get => _dniRearRejectedMessage;
            set
            {
                if (string.Equals(_dniRearRejectedMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _dniRearRejectedMessage = value;
                OnPropertyChanged();
            }
        }

        public bool LifeProofChecked
        {
            get => _lifeProofChecked;
            set
            {
                if (_lifeProofChecked == value)
                {
                    return;
                }

                _lifeProofChecked = value;
                OnPropertyChanged();
            }
        }

        public bool LifeProofRejected
        {
            get => _lifeProofRejected;
            set
            {
                if (_lifeProofRejected == value)
                {
                    return;
                }

                _lifeProofRejected = value;
                OnPropertyChanged();
            }
        }

        public string LifeProofRejectedMessage
        {
            get => _lifeProofRejectedMessage;
            set
            {
                if (string.Equals(_lifeProofRejectedMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _lifeProofRejectedMessage = value;
                OnPropertyChanged();
            }
        }

        public bool UsrDataChecked
        {
            get => _usrDataChecked;
            set
            {
                if (_usrDataChecked == value)
                {
                    return;
                }

                _usrDataChecked = value;
                OnPropertyChanged();
            }
        }

        public SandboxedCommand<string> NextCommand
        {
            get => _nextCommand;
            private set
            {
                if (Equals(NextCommand, value))
                {
                    return;
                }

                _nextCommand = value;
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

        public SandboxedCommand SendToValidateCommand
        {
            get => _sendToValidateCommand;
            private set
            {
                if (Equals(_sendToValidateCommand, value))
                {
                    return;
                }

                _sendToValidateCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each step needs the ones before it. "UsrData" has no prerequisite, "DocFront" needs
        /// UsrDataChecked, "DocRear" also needs DniFrontChecked, and "LifeProof" also needs
        /// DniRearChecked. Any other value only sets App.IsDoingOnBoarding. For example, if user
        /// data is done but the front photo is not, "DocRear" passes the camera test and then shows
        /// the must-complete alert.
        /// </summary>
        private async Task NextClicked(string parameter)
        {
            App.IsDoingOnBoarding = true;

            switch (parameter)
            {
                case "DocFront":
                    // The camera test runs before the prerequisite check. If permissions are not
                    // granted or the device can't take photos, the user goes to the permissions
                    // screen with the requested step in the query, even when earlier steps are
                    // still unchecked.
                    if (await CheckCameraPermission() && CrossMedia.Current.IsCameraAvailable &&
                        CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await NavigateOrShowError(UsrDataChecked, "/onboarding_documentfront");
                    }
                    else
                    {
                        await Shell.Current.GoToAsync($"/onboarding_permissions?nextScreen={parameter}");
                    }

                    break;
                case "DocRear":
                    if (await CheckCameraPermission() && CrossMedia.Current.IsCameraAvailable &&
                        CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await NavigateOrShowError(UsrDataChecked && DniFrontChecked, "/onboarding_documentrear");
                    }
                    else
                    {
                        await Shell.Current.GoToAsync($"/onboarding_permissions?nextScreen={parameter}");
                    }

                    break;
                case "LifeProof":
                    if (await CheckCameraPermission() && CrossMedia.Current.IsCameraAvailable &&
                        CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await NavigateOrShowError(UsrDataChecked && DniFrontChecked && DniRearChecked,
                            "/onboarding_lifeproof");
                    }
                    else
                    {
                        // As with the document steps, the user goes to the permissions screen,
                        // which is told which step to resume.
                        await Shell.Current.GoToAsync($"/onboarding_permissions?nextScreen={parameter}");
                    }

                    break;
                // The user data step needs no camera and no earlier step, so it navigates
                // directly.
                case "UsrData":
                    await Shell.Current.GoToAsync("/onboarding_userdata");
                    break;
            }
        }

        /// <summary>
        /// The loading indicator is shown first, and every early return hides it before showing its
        /// alert.
        /// </summary>
        private async Task SendToValidate()
        {
            _userDialogs.ShowLoading();

            // The first gate requires all four steps to be checked.
            if (!UsrDataChecked || !DniFrontChecked || !DniRearChecked || !LifeProofChecked)
            {
                _userDialogs.HideLoading();
                await _userDialogs.AlertAsync(AppResources.YouMustCompleteTheStepsAboveToContinue, null,
                    AppResources.Accept);
                return;
            }

            // The second gate stops submission while any photo from an earlier attempt is still
            // marked rejected.
            if (DniFrontRejected || DniRearRejected || LifeProofRejected)
            {
                _userDialogs.HideLoading();
                await _userDialogs.AlertAsync(AppResources.BeforeGoingFowardVerifyThePhotos, null,
                    AppResources.Accept);
                return;
            }

            // The stored request is deserialized before the paths are checked; its ISOCode and
            // DocumentType are used in the validation metadata below.
            var onboardingObject = JsonConvert.DeserializeObject<OnboardingRequest>(_appSettings.OnboardingObject);

            // A step can be checked while its stored path is null or empty. Such a photo is
            // treated as rejected, with the path normalized to empty and the rejection saved to
            // settings and to the page, so the user has to retake it.
            if (string.IsNullOrEmpty(_appSettings.PathDniFront))
            {
                _appSettings.PathDniFront = string.Empty;
                _appSettings.IsDniFrontRejected = true;
                _appSettings.DniFrontRejectedMessage = AppResources.ErrorTakingPicture;
                DniFrontRejectedMessage = AppResources.ErrorTakingPicture;
                DniFrontRejected = true;
            }

            if (string.IsNullOrEmpty(_appSettings.PathDniRear))
            {
                _appSettings.PathDniRear = string.Empty;
                _appSettings.IsDniRearRejected = true;
                _appSettings.DniRearRejectedMessage = AppResources.ErrorTakingPicture;
                DniRearRejectedMessage = AppResources.ErrorTakingPicture;
                DniRearRejected = true;
            }

            if (string.IsNullOrEmpty(_appSettings.PathLifeProof))
            {
                _appSettings.PathLifeProof = string.Empty;
                _appSettings.IsLifeProofRejected = true;
                _appSettings.LifeProofRejectedMessage = AppResources.ErrorTakingPicture;
                LifeProofRejectedMessage = AppResources.ErrorTakingPicture;
                LifeProofRejected = true;
            }

            // This repeats the rejection gate because the path checks above may have just rejected
            // a photo.
            if (DniFrontRejected || DniRearRejected || LifeProofRejected)
            {
                _userDialogs.HideLoading();
                await _userDialogs.AlertAsync(AppResources.BeforeGoingFowardPleaseVerifyRejectedPictures, null,
                    AppResources.Accept);
                return;
            }

            // The same three paths go into both the registration request and the validation
            // object.
            onboardingObject.FrontIdentifierFilePath = _appSettings.PathDniFront;
            onboardingObject.BackIdentifierFilePath = _appSettings.PathDniRear;
            onboardingObject.SelfiePictureFilePath = _appSettings.PathLifeProof;

            var metaMapObject = new MetaMapObject()
            {
                FrontId = _appSettings.PathDniFront,
                RearId = _appSettings.PathDniRear,
                LifeProof = _appSettings.PathLifeProof,
                Metadata = new Metadata()
                {
                    Fullname = _appSettings.UserName,
                    UserId = _appSettings.UserId,
                    ISOCode = onboardingObject.ISOCode,
                    DocumentType = onboardingObject.DocumentType
                }
            };

            // Validation is started without being awaited so it runs alongside the loading
            // messages.
            var taskMetamap = _onBoardingService.ValidateAsync(metaMapObject);

            // WhenAll waits for both tasks, so a submission takes at least the 16 seconds of
            // ShowLoadingMessages even when validation returns sooner. Because the task has
            // finished, reading Result below does not block.
            await Task.WhenAll(taskMetamap, ShowLoadingMessages());

            // The results are read by position: index 0 applies to the document front, 1 to the
            // rear and 2 to the life proof.
            var results = taskMetamap.Result.Results;

            // Rejections are handled only when at least one result carries an Error. In that case,
            // each result whose Result is false clears its path, so the photo must be retaken, and
            // stores its Error message as the rejection text. If no result has an Error, the else
            // branch registers the user whatever the Result values are.
            if (results.Any(r => r.Error != null))
            {
                if (!results[0].Result)
                {
                    _appSettings.PathDniFront = string.Empty;
                    _appSettings.IsDniFrontRejected = true;
                    _appSettings.DniFrontRejectedMessage = results[0].Error.Message;
                    DniFrontRejectedMessage = results[0].Error.Message;
                    DniFrontRejected = true;
                }

                if (!results[1].Result)
                {
                    _appSettings.PathDniRear = string.Empty;
                    _appSettings.IsDniRearRejected = true;
                    _appSettings.DniRearRejectedMessage = results[1].Error.Message;
                    DniRearRejectedMessage = results[1].Error.Message;
                    DniRearRejected = true;
                }

                if (!results[2].Result)
                {
                    _appSettings.PathLifeProof = string.Empty;
                    _appSettings.IsLifeProofRejected = true;
                    _appSettings.LifeProofRejectedMessage = results[2].Error.Message;
                    LifeProofRejectedMessage = results[2].Error.Message;
                    LifeProofRejected = true;
                }

                _userDialogs.HideLoading();
                // Unlike the other alerts, this one is not awaited; the rejected flags and
                // messages are already updated on the page when it shows.
                _userDialogs.Alert(AppResources.SomePhotosWereRejectedPleaseVerify, AppResources.Message);
            }
            else
            {
                _userDialogs.HideLoading();
                // The registration message replaces the last validation message.
                _userDialogs.ShowLoading("Creando tu perfil PelreRio");

                // The id returned by validation is carried into the registration request.
                onboardingObject.MetamapId = taskMetamap.Result.MetamapId;

                // On success the status "MetamapVerifying" is saved and the user goes to the
                // commercial advisor page. On false there is no alert: the indicator is hidden
                // below and the user stays on this page.
                if (await _onBoardingService.RegisterUserAsync(_appSettings.UserEmail, onboardingObject))
                {
                    _appSettings.OnBoardingStatus = "MetamapVerifying";
                    _userDialogs.HideLoading();
                    await Shell.Current.GoToAsync("/onboarding_comercialadvisor");
                }

                // This runs on both outcomes; after a successful registration it is a second hide
                // call.
                _userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Permissions are only checked here, never requested. Any status other than Granted, such
        /// as Denied or Unknown, for either permission returns false and sends the caller to the
        /// permissions screen.
        /// </summary>
        private async Task<bool> CheckCameraPermission()
        {
            var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
            var storageStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

            return cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted;
        }

        private async Task GoBack()
        {
            // The ".." route pops one page off the Shell navigation stack.
            await Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// The camera steps call this with their prerequisite flags combined into allChecked.
        /// </summary>
        private async Task NavigateOrShowError(bool allChecked, string path)
        {
            if (allChecked)
            {
                await Shell.Current.GoToAsync(path);
            }
            else
            {
                await _userDialogs.AlertAsync(AppResources.YouMustCompleteTheStepsAboveToContinue, null,
                    AppResources.Accept);
            }
        }

        /// <summary>
        /// The two 8-second waits leave the third message showing; the caller hides it once WhenAll
        /// completes, so it stays up until validation returns.
        /// </summary>
        private async Task ShowLoadingMessages()
        {
            _userDialogs.ShowLoading("Aguarde un instante mientras verificamos sus datos");
            await Task.Delay(8000);
            _userDialogs.HideLoading();
            _userDialogs.ShowLoading("Verificando que las fotos sean legibles");
            await Task.Delay(8000);
            _userDialogs.HideLoading();
            _userDialogs.ShowLoading("Ya casi terminamos");
        }
    }
}
