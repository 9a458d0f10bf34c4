/*
 * Shows a captured picture for one onboarding step and, when confirmed, uploads it. The picture on
 * screen comes from the query string, but the uploaded file is the one whose path is kept in app
 * settings for the step named in the current route: document front, document rear or life proof. A
 * successful upload stores the returned path and the step's checked and rejected flags in
 * settings, then resets navigation to the onboarding status page. A failed upload shows an alert
 * and leaves the page open.
 */
using System;
using System.Net.Http;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Languages;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels.OnBoarding
{

    public class PictureConfirmationViewModel : BaseViewModel, IQueryAttributable
    {
        readonly IOnBoardingService _onBoardingService;
        readonly IAppSettings _appSettings;
        readonly IUserDialogs _userDialogs;

        ImageSource _picture;
        public ImageSource Picture
        {
            get => _picture;
            private set
            {
                if (Equals(Picture, value))
                {
                    return;
                }

                _picture = value;
                OnPropertyChanged(nameof(Picture));
            }
        }

        bool _isFromLifeProof;
        public bool IsFromLifeProof
        {
            get => _isFromLifeProof;
            private set
            {
                if (_isFromLifeProof == value)
                {
                    return;
                }

                _isFromLifeProof = value;
                OnPropertyChanged(nameof(IsFromLifeProof));
            }
        }

        SandboxedCommand _confirmCommand;
        public SandboxedCommand ConfirmCommand
        {
            get => _confirmCommand;
            private set
            {
                if (Equals(_confirmCommand, value))
                {
                    return;
                }

                _confirmCommand = value;
                OnPropertyChanged(nameof(ConfirmCommand));
            }

        }

        SandboxedCommand _goBackCommand;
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
                OnPropertyChanged(nameof(GoBackCommand));
            }

        }

        public PictureConfirmationViewModel(ILoggerService loggerService,
                                            IOnBoardingService onBoardingService,
                                            IAppSettings appSettings,
                                            IUserDialogs userDialogs) : base(loggerService)
        {
            _onBoardingService = onBoardingService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            ConfirmCommand = new SandboxedCommand(Confirm);
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        async Task GoBack()
        {
            await Shell.Current.GoToAsync("..");
        }
        async Task Confirm()
        {
            // The loading dialog shown here is hidden only at the end of Confirm: after navigation
            // on success, or after the alert on failure.
            _userDialogs.ShowLoading(AppResources.UploadingImage);

            string currentPage = Shell.Current.CurrentState.Location.OriginalString;

            var multiContent = new MultipartFormDataContent();

            string filePath = string.Empty;
            string fieldName = string.Empty;

            // The step is chosen by substring match on the current route, tested in this order,
            // and the matching marker also becomes the multipart field name. The route must
            // contain one of the three markers, or filePath stays empty and File.OpenRead fails.
            if (currentPage.Contains("documentfront"))
            {
                filePath = _appSettings.PathDniFront;
                fieldName = "documentfront";
            }
            else if (currentPage.Contains("documentrear"))
            {
                filePath = _appSettings.PathDniRear;
                fieldName = "documentrear";
            }
            else if (currentPage.Contains("lifeproof"))
            {
                filePath = _appSettings.PathLifeProof;
                fieldName = "lifeproof";
            }

            // The stream is added under the file's own name, so a path ending in "front.jpg" is
            // sent as "front.jpg" under the field "documentfront".
            var stream = File.OpenRead(filePath);
            string fileName = Path.GetFileName(filePath);
            multiContent.Add(new StreamContent(stream), fieldName, fileName);

            // A null result means the upload failed. On success, the result replaces the local
            // path saved in settings and the slot is marked checked and not rejected.
            var picturePath = await _onBoardingService.UploadFileAsync(_appSettings.UserId, multiContent);
            if (picturePath == null)
            {
                _userDialogs.Alert(AppResources.TextUploadImageError);
            }
            else
            {
                // The same route tests pick which settings slot receives the uploaded path. The
                // route was read once before the upload, so the slot matches the file that was
                // sent.
                if (currentPage.Contains("documentfront"))
                {
                    _appSettings.IsDniFrontChecked = true;
                    _appSettings.IsDniFrontRejected = false;
                    _appSettings.PathDniFront = picturePath;
                }
                else if (currentPage.Contains("documentrear"))
                {
                    _appSettings.IsDniRearChecked = true;
                    _appSettings.IsDniRearRejected = false;
                    _appSettings.PathDniRear = picturePath;
                }
                else if (currentPage.Contains("lifeproof"))
                {
                    _appSettings.IsLifeProofChecked = true;
                    _appSettings.IsLifeProofRejected = false;
                    _appSettings.PathLifeProof = picturePath;
                }

                // Navigation runs on the main thread: the stack is popped to its root and then the
                // status page is pushed, both without animation.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.Navigation.PopToRootAsync(false);
                    await Shell.Current.GoToAsync("/onboarding_status", false);
                });
            }

            _userDialogs.HideLoading();
        }

        /// <summary>
        /// Requires both the URL-escaped "filePath" key and the "isFromLifeProof" key. A missing
        /// key makes the indexer throw, and a non-boolean flag makes bool.Parse throw. The
        /// displayed image comes from this path, not from the settings path that Confirm uploads.
        /// </summary>
        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            Picture = ImageSource.FromFile(Uri.UnescapeDataString(query["filePath"]));
            IsFromLifeProof = bool.Parse(query["isFromLifeProof"]);
            OnPropertyChanged(nameof(Picture));
        }
    }
}
