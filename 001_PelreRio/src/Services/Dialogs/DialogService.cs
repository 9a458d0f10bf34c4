/*
 * Pushes the app's OkDialog and ConfirmationDialog popups onto the Rg.Plugins popup stack and
 * awaits each dialog's Proccess task. Callers resume only after the user answers.
 */
using System.Threading.Tasks;
using PelreRio.Components.Dialogs;
using Rg.Plugins.Popup.Services;

namespace PelreRio.Services.Dialogs
{
    /// <summary>
    /// Shows the app's own popup dialogs and waits for the user's answer.
    /// </summary>
    public class DialogService : IDialogService
    {
        public Task ShowDialogAsync(string title, string message, string buttonText = "Ok")
            => ShowAsync(new OkDialog(title, message));

        public Task ShowOkDialogAsync(string title, string message)
            => ShowAsync(new OkDialog(title, message));

        /// <summary>
        /// The same as an OK dialog, except that true is passed to OkDialog.
        /// </summary>
        public Task ShowErrorDialogAsync(string title, string message)
            => ShowAsync(new OkDialog(title, message, true));

        public async Task<bool> ShowConfirmationDialogAsync(string title, string message, string yesButtonText = "Yes", string noButtonText = "No")
        {
            var dialog = new ConfirmationDialog(title, message)
            {
                YesButtonText = yesButtonText,
                NoButtonText = noButtonText
            };

            await PopupNavigation.Instance.PushAsync(dialog);
            // This task completes when the user taps yes or no; unlike the OK dialogs, this method
            // then pops the popup itself.
            var result = await dialog.Proccess.Task;
            await PopupNavigation.Instance.PopAsync();
            return result;
        }

        /// <summary>
        /// Clears every popup on the stack, including any open dialogs.
        /// </summary>
        public Task CloseOpendDialogsAsync() => PopupNavigation.Instance.PopAllAsync();

        private static async Task ShowAsync(OkDialog dialog)
        {
            // The dialog closes itself when its button is tapped.
            await PopupNavigation.Instance.PushAsync(dialog);
            await dialog.Proccess.Task;
        }
    }
}
