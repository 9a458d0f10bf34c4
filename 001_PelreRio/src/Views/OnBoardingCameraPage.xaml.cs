/*
 * Captures one photo, using the rear camera when the view model's IsDocument is true and the front
 * camera otherwise, then passes orientation-corrected bytes to the view model's SaveImageCommand.
 * The constructor builds both camera views and toggles accelerometer monitoring. OnAppearing then
 * puts only the chosen view into its frame and subscribes to its MediaCaptured event, and
 * OnDisappearing removes the handlers. A tap fires Shutter on the camera picked by the same
 * IsDocument test, while accelerometer readings rotate the take-photo button to follow how the
 * device is held.
 */
using PelreRio.Handlers;
using PelreRio.Helpers;
using PelreRio.Settings;
using PelreRio.ViewModels;
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingCameraPage : BasePage
    {
        /// <summary>
        /// Sampling rate passed to Accelerometer.Start when ToggleAccelerometer begins monitoring.
        /// </summary>
        private readonly SensorSpeed _speed = SensorSpeed.UI;
        private readonly OnBoardingCameraViewModel _vm;
        private readonly CameraView _backCameraView;
        private readonly CameraView _frontCameraView;

        public OnBoardingCameraPage()
        {
            InitializeComponent();
            _vm = new OnBoardingCameraViewModel(LoggerService, TypeLocator.Resolve<IMediaHelper>(), TypeLocator.Resolve<IAppSettings>(), TypeLocator.Resolve<IUserDialogs>());
            BindingContext = _vm;
            _vm.Title = "OnBoardingCameraPage";
            // ToggleAccelerometer starts monitoring only if it is not already running; if
            // monitoring is already active when the page is built, this call stops it instead.
            ToggleAccelerometer();
            Accelerometer.ReadingChanged += Accelerometer_ReadingChanged;
            _backCameraView = new CameraView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CaptureMode = CameraCaptureMode.Photo,
                CameraOptions = CameraOptions.Rear
            };
            // Unlike the rear view, this view is created with FlashMode set to On.
            _frontCameraView = new CameraView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CaptureMode = CameraCaptureMode.Photo,
                FlashMode = CameraFlashMode.On,
                CameraOptions = CameraOptions.Front
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The chosen view is attached and subscribed on the main thread, so its MediaCaptured
            // handler exists only after this queued work runs.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (_vm.IsDocument)
                {
                    backCameraFrame.Content = _backCameraView;
                    _backCameraView.MediaCaptured += BackCameraView_MediaCaptured;
                }
                else
                {
                    frontCameraFrame.Content = _frontCameraView;
                    _frontCameraView.MediaCaptured += FrontCameraView_MediaCaptured;
                }
            });
        }

        protected override void OnDisappearing()
        {
            // Both camera handlers are removed although only one was added; removing a handler
            // that was never attached leaves the event unchanged.
            Accelerometer.ReadingChanged -= Accelerometer_ReadingChanged;
            _frontCameraView.MediaCaptured -= FrontCameraView_MediaCaptured;
            _backCameraView.MediaCaptured -= BackCameraView_MediaCaptured;
            base.OnDisappearing();
        }

        private void FrontCameraView_MediaCaptured(object sender, MediaCapturedEventArgs e)
        {
            IImageHandler imageHandler = DependencyService.Get<IImageHandler>();

            byte[] fixedImageBytes;
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // On Android the image is passed to FixOrientation with 270; on other platforms 0
                // is passed.
                fixedImageBytes = imageHandler.FixOrientation(e.ImageData, 270);
            }
            else
            {
                fixedImageBytes = imageHandler.FixOrientation(e.ImageData, 0);
            }

            _vm.SaveImageCommand.Execute(fixedImageBytes);
        }

        private async void BackCameraView_MediaCaptured(object sender, MediaCapturedEventArgs e)
        {
            // Processing of a rear-camera capture starts 250 ms after the event; the front-camera
            // handler has no such wait.
            await Task.Delay(250);
            IImageHandler imageHandler = DependencyService.Get<IImageHandler>();

            byte[] fixedImageBytes;
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
               fixedImageBytes = imageHandler.FixOrientation(e.ImageData, 270);
            }
            else
            {
                fixedImageBytes = imageHandler.FixOrientation(e.ImageData, 0);
            }
            _vm.SaveImageCommand.Execute(fixedImageBytes);
        }

        private void TakePhoto_Tapped(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Uses the same IsDocument test as OnAppearing, so the shutter fires on the view
                // whose MediaCaptured handler was attached.
                if (_vm.IsDocument)
                {
                    _backCameraView.Shutter();
                }
                else
                {
                    _frontCameraView.Shutter();
                }
            });
        }

        private void Accelerometer_ReadingChanged(object sender, AccelerometerChangedEventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var data = e.Reading;
                var rotation = 0;
                // Starting from 0 means a reading that falls in no band of CalculateRotation
                // leaves the button at 0.
                rotation = this.CalculateRotation(rotation, data.Acceleration.X, data.Acceleration.Y);
                if (rotation == -90)
                {
                    takePhotoButton.RotateTo(-90, 250);
                }
                else if (rotation == 90)
                {
                    takePhotoButton.RotateTo(90, 250);
                }
                else if (rotation == 0)
                {
                    takePhotoButton.RotateTo(0, 250);
                }
                else
                {
                    // A result of 180 (upside down) reaches this branch, so the button is turned
                    // back to 0 rather than flipped.
                    takePhotoButton.RotateTo(0, 250);
                }
            });
        }

        private void ToggleAccelerometer()
        {
            if (Accelerometer.IsMonitoring)
                Accelerometer.Stop();
            else
                Accelerometer.Start(_speed);
        }

        /// <summary>
        /// Maps the x acceleration into bands, with the sign of y separating normal from upside
        /// down; all band limits are exclusive. For example, y = 0.3 and x = 0.8 gives 90, y = -0.2
        /// and x = 0.1 gives 180, and x = 0.5 exactly or x = 1.5 returns the rotation passed in.
        /// </summary>
        private int CalculateRotation(int rotation,double x,double y)
        {
            if (y >= 0)
            {
                if (x > -0.5 && x < 0.5)
                {
                    rotation = 0; // Normal
                }
                else if (x > 0.5 && x < 1.2)
                {
                    rotation = 90; // another side
                }
                else if (x > -1.2 && x < -0.5)
                {
                    rotation = -90; // another side
                }
            }
            else
            {
                // When y is negative, the side tilts still give -90 and 90, and only the middle
                // band gives 180 instead of 0.
                if (x > -1.2 && x < -0.5)
                {
                    rotation = -90; // another side
                }
                else if (x > -0.5 && x < 0.5)
                {
                    rotation = 180; // Upside Down
                }
                else if (x > 0.5 && x < 1.2)
                {
                    rotation = 90; // another side
                }
            }

            return rotation;
        }
    }
}
