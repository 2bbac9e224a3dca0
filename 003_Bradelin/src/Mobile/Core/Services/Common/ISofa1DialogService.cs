/*
 * Popup and message dialogs. Choice and entry popups return the picked or typed string. The
 * ShowError overloads take a message or an exception, and several overloads accept a callback that
 * runs after the dialog closes. The two-button ShowMessage reports the choice both as its result
 * and through a bool callback.
 */
using System;
using System.Threading.Tasks;

namespace Bradelin.Mobile.Core.Services.Common
{
    public interface ISofa1DialogService
    {
        Task<string> ShowChoicePopup(string title, string cancel, params string[] buttons);

        Task<string> ShowEntryPopup(string title, string message, string ok, string cancel);

        Task ShowError(string message, string title, string buttonText);

        Task ShowError(string message, string title, string buttonText, Action afterHideCallback);

        Task ShowError(Exception error, string title, string buttonText, Action afterHideCallback);

        Task ShowMessage(string message, string title);

        Task ShowMessage(string message, string title, string buttonText);

        Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback);

        /// <summary>
        /// The confirm/cancel answer reaches the caller twice: as the awaited bool and through
        /// afterHideCallback.
        /// </summary>
        Task<bool> ShowMessage(string message, string title, string buttonConfirmText, string buttonCancelText,
            Action<bool> afterHideCallback);

        Task ShowMessageBox(string message, string title);
    }
}
