/*
 * Shows the outcome of an operation. A caller sets OperationType, and each time the page appears
 * OnAppearing maps that value to an image file, a title, a description and an action-button label
 * taken from the localized resources. The string properties notify bindings only when the new
 * value differs by ordinal comparison, so re-applying the same outcome raises no events.
 * NextCommand wraps NextClicked, which empties the navigation stack and then routes to home, so
 * the action taken is the same whatever the outcome.
 */
using System;
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Enums;
using PelreRio.Languages;
using PelreRio.Services.Logger;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class OperationStatusViewModel : BaseViewModel
    {
        private string _imageSource;
        private string _text;
        private string _description;
        private OperationStatusType _operationType;
        private string _actionButtonText;
        private SandboxedCommand _nextCommand;

        public OperationStatusViewModel(ILoggerService loggerService) : base(loggerService)
        {
            // The command is created once here, and its private setter keeps bindings on this same
            // instance for the view model's lifetime.
            NextCommand = new SandboxedCommand(NextClicked);
        }

        public override void OnAppearing()
        {
            // OperationType must be set before the page appears, because the mapping runs only
            // here. If it was never set, the field holds the enum's default value. A value that
            // matches no case leaves the previous image and texts in place.
            switch (OperationType)
            {
                case OperationStatusType.Success:
                    ImageSource = "operation_success_img.png";
                    Text = AppResources.Congratulations;
                    Description = AppResources.YourOperationHasBeenSuccessful;
                    // Success sets the label to an empty string, while each of the three failure
                    // cases supplies a text.
                    ActionButtonText = string.Empty;
                    break;

                case OperationStatusType.Fail:
                    ImageSource = "operation_fail_img.png";
                    Text = AppResources.SomethingWentWrong;
                    Description = AppResources.WeHaveNotBeenAbleToPerformTheOperationDueToInconsistenciesInTheDataEntered;
                    ActionButtonText = AppResources.ModifyData;
                    break;

                // NetworkFail and SystemFail share the TryLater label and differ only in image,
                // title and description.
                case OperationStatusType.NetworkFail:
                    ImageSource = "operation_fail_network_img.png";
                    Text = AppResources.FailedConnection;
                    Description = AppResources.WeWereUnableToPerformTheOperationDueToConnectionProblems;
                    ActionButtonText = AppResources.TryLater;
                    break;

                case OperationStatusType.SystemFail:
                    ImageSource = "operation_fail_system_img.png";
                    Text = AppResources.WeAreSorry;
                    Description = AppResources.WeWereUnableToPerformTheOperationDueToASystemIssue;
                    ActionButtonText = AppResources.TryLater;
                    break;
            }
        }

        #region Properties
        public string ImageSource
        {
            get { return _imageSource; }
            set
            {
                // The comparison is ordinal, so a change in letter case alone, such as "Img.png"
                // to "img.png", still counts as a change and notifies.
                if (string.Equals(_imageSource, value, StringComparison.Ordinal))
                    return;

                _imageSource = value;
                OnPropertyChanged();
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (string.Equals(_text, value, StringComparison.Ordinal))
                    return;

                _text = value;
                OnPropertyChanged();
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                    return;

                _description = value;
                OnPropertyChanged();
            }
        }

        public string ActionButtonText
        {
            get { return _actionButtonText; }
            set
            {
                if (string.Equals(_actionButtonText, value, StringComparison.Ordinal))
                    return;

                _actionButtonText = value;
                OnPropertyChanged();
            }
        }

        public OperationStatusType OperationType
        {
            get { return _operationType; }
            set
            {
                // Enum values compare by value, so assigning the current outcome again raises no
                // notification.
                if (_operationType == value)
                    return;

                _operationType = value;
                OnPropertyChanged();
            }
        }

        public SandboxedCommand NextCommand
        {
            get => _nextCommand;
            private set
            {
                if (Equals(_nextCommand, value))
                {
                    return;
                }

                _nextCommand = value;
                OnPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// The stack is popped to its root without animation first, so it is already empty when the
        /// absolute home route is applied. The two awaits run in order on Shell.Current.
        /// </summary>
        private async Task NextClicked()
        {
            await Shell.Current.Navigation.PopToRootAsync(false);
            await Shell.Current.GoToAsync("///home");
        }
    }
}
