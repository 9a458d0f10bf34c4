/*
 * Shows a yes/no prompt with a title and message, and completes the base class's pending result
 * with true or false depending on which button is tapped; button captions are applied only when
 * the dialog appears.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Components.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmationDialog : Base.DialogBase
    {
        public ConfirmationDialog(string title, string message)
        {
            InitializeComponent();

            Title = title;
            Message = message;

            // Captions are copied here rather than in the constructor, so texts assigned after
            // construction but before display still reach the buttons.
            OnApearing = () =>
            {
                btnNo.Text = NoButtonText;
                btnYes.Text = YesButtonText;
            };
        }

        string yesButtonText;
        public string YesButtonText
        {
            get => yesButtonText;
            set
            {
                // Ordinal comparison; an unchanged value, including null to null, raises no change
                // notification.
                if (string.Equals(yesButtonText, value))
                    return;

                yesButtonText = value;
                OnPropertyChanged(nameof(YesButtonText));
            }
        }

        string noButtonText;

        public string NoButtonText
        {
            get => noButtonText;
            set
            {
                if (string.Equals(noButtonText, value))
                    return;

                noButtonText = value;
                OnPropertyChanged(nameof(NoButtonText));
            }
        }

        void NoButtomTapped(object sender, System.EventArgs e)
        {
            // Only a still-pending result is set, so a later tap on either button changes nothing.
            if (Proccess.Task.Status == TaskStatus.WaitingForActivation)
                Proccess.SetResult(false);
        }

        void YesButtomTapped(object sender, System.EventArgs e)
        {
            if (Proccess.Task.Status == TaskStatus.WaitingForActivation)
                Proccess.SetResult(true);
        }
    }
}
