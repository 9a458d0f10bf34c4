/*
 * Drives an onboarding camera screen that captures the front of an ID card, its back, or a selfie.
 * Shell query parameters set IsDocument and IsFrontDocument, and OnAppearing picks the title from
 * them. SaveImageCommand receives the captured bytes, saves them through the media helper and
 * stores the returned path in the matching app setting. The flow then moves to the document
 * confirmation route, passing the path and whether the capture was the selfie. SaveImage relies on
 * Title, so it expects OnAppearing to have run first.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Helpers;
using PelreRio.Languages;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class OnBoardingCameraViewModel : BaseViewModel, IQueryAttributable
    {
        private readonly IMediaHelper _mediaHelper;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;

        public OnBoardingCameraViewModel(
            ILoggerService loggerService,
            IMediaHelper mediaHelper,
            IAppSettings appSettings,
            IUserDialogs userDialogs) : base(loggerService)
        {
            _mediaHelper = mediaHelper;
            _appSettings = appSettings;
            _userDialogs = userDialogs;

            SaveImageCommand = new SandboxedCommand<byte[]>(b => SaveImage(b));
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        public void ApplyQueryAttributes(System.Collections.Generic.IDictionary<string, string> query)
        {
            // Both keys must be present and hold text that bool.Parse accepts, such as True or
            // false. A missing key throws KeyNotFoundException, and any other text throws
            // FormatException.
            IsDocument = bool.Parse(HttpUtility.UrlDecode(query["isDocument"]));
            IsFrontDocument = bool.Parse(HttpUtility.UrlDecode(query["isFrontDocument"]));
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // IsDocument false means a selfie whatever IsFrontDocument holds; IsDocument true
            // picks front or back from IsFrontDocument.
            if (IsDocument)
            {
                if (IsFrontDocument)
                {
                    Title = AppResources.FrontOfIdCard;
                }
                else
                {
                    Title = AppResources.BackOfIdCard;
                }         
            }
            else
            {
                Title = "Selfie";
            }
        }

        private bool _isDocument;
        public bool IsDocument
        {
            get
            {
                return _isDocument;
            }
            private set
            {
                if (_isDocument == value)
                {
                    return;
                }
                _isDocument = value;
                OnPropertyChanged();
            }
        }

        private bool _isFrontDocument;
        public bool IsFrontDocument
        {
            get
            {
                return _isFrontDocument;
            }
            private set
            {
                if (_isFrontDocument == value)
                {
                    return;
                }
                _isFrontDocument = value;
                OnPropertyChanged();
            }
        }

        private SandboxedCommand<byte[]> _saveImageCommand;
        public SandboxedCommand<byte[]> SaveImageCommand
        {
            get
            {
                return _saveImageCommand;
            }
            private set
            {
                if (Equals(_saveImageCommand, value))
                {
                    return;
                }
                _saveImageCommand = value;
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

        private async Task SaveImage(byte[] imageBytes)
        {
            _userDialogs.ShowLoading();
            string fileName;

            if (IsDocument)
            {      
                if (IsFrontDocument)
                {
                    // The name starts with the current local time in the yyyyMMddhhmmss format and
                    // ends with a suffix naming the capture kind: _documentFront, _documentRear or
                    // _documentLifeProof.
                    fileName = $"{DateTime.Now:yyyyMMddhhmmss}_documentFront";
                }
                else
                {
                    fileName = $"{DateTime.Now:yyyyMMddhhmmss}_documentRear";
                }
            }
            else
            {
                fileName = $"{DateTime.Now:yyyyMMddhhmmss}_documentLifeProof";
            }
     
            // The helper returns the saved file's path, and the settings and the next screen use
            // that path rather than the name built above.
            var filePath = await _mediaHelper.SaveCameraImageToFile(imageBytes, fileName);

            if (IsDocument)
            {

                if (IsFrontDocument)
                {
                    _appSettings.PathDniFront = filePath;
                }
                else
                {
                    _appSettings.PathDniRear = filePath;
                }      
            }
            else
            {
                _appSettings.PathLifeProof = filePath;
            }

            // The permissions and phone verification screens set this flag to true; a completed
            // save here resets it to false.
            _appSettings.IsFromOverlay = false;

            // Derived from the title set in OnAppearing: a selfie capture has Title Selfie and
            // gives the string True, while a document capture gives False.
            var isFromLifeProof = (Title == "Selfie").ToString();

            _userDialogs.HideLoading();
            // The second argument animates the navigation.
            await Shell.Current.GoToAsync($"onboarding_documentconfirm?filePath={filePath}" + $"&isFromLifeProof={isFromLifeProof}", true);
        }

        private async Task GoBack()
        {
            await Shell.Current.GoToAsync("..");
        }
    }
}
