/*
 * Asynchronous contract for showing message, confirmation and error popups and for dismissing any
 * that are open, so callers await each returned task.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace PelreRio.Services.Dialogs
{
    public interface IDialogService
    {
        Task ShowDialogAsync(string title, string message, string buttonText = "Ok");

        Task ShowOkDialogAsync(string title, string message);

        /// <summary>
        /// The boolean result carries the user's answer; both button captions are optional and
        /// default to "Yes" and "No".
        /// </summary>
        Task<bool> ShowConfirmationDialogAsync(string title, string message, string yesButtonText = "Yes", string noButtonText = "No");

        Task ShowErrorDialogAsync(string title, string message);

        Task CloseOpendDialogsAsync();
    }
}
