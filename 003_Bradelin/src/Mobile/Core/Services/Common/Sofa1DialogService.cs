/*
 * Sends every alert, prompt and action sheet to the page on top. Each display call runs through
 * Device.InvokeOnMainThreadAsync, so callers on background threads can use the service. All
 * ShowError, ShowMessage and ShowMessageBox overloads end in the two DisplayAlert-based
 * ShowMessage methods, which fill in a default button text and callback when these are left out.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Galnetro.Core.i18n;
using Xamarin.Forms;

namespace Bradelin.Mobile.Core.Services.Common
{
    /// <summary>
    /// Shows dialogs on the page that is on top (the last modal page, else the main page).
    /// </summary>
    public class Sofa1DialogService : ISofa1DialogService
    {
        private static Page TopPage
        {
            get
            {
                var mainPage = Application.Current.MainPage;
                // Uses the main page's modal stack, so a dialog opened while a modal page is
                // showing appears on that modal page.
                return mainPage.Navigation.ModalStack.LastOrDefault() ?? mainPage;
            }
        }

        public Task<string> ShowChoicePopup(string title, string cancel, params string[] buttons)
        {
            // Passing null as the destruction argument leaves the sheet without a destructive
            // button. The result is the text of the chosen button.
            return Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => TopPage.DisplayActionSheet(title, cancel, null, buttons));
        }

        public Task<string> ShowEntryPopup(string title, string message, string ok, string cancel)
        {
            return Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => TopPage.DisplayPromptAsync(title, message, ok, cancel));
        }

        public Task ShowError(string message, string title, string buttonText)
        {
            return ShowError(message, title, buttonText, null);
        }

        public Task ShowError(string message, string title, string buttonText, Action afterHideCallback)
        {
            return ShowMessage(message, title, buttonText, afterHideCallback);
        }

        public Task ShowError(Exception error, string title, string buttonText, Action afterHideCallback)
        {
            return ShowMessage(error.Message, title, buttonText, afterHideCallback);
        }

        public Task ShowMessage(string message, string title)
        {
            return ShowMessage(message, title, CoreResources.Ok, null);
        }

        public Task ShowMessage(string message, string title, string buttonText)
        {
            return ShowMessage(message, title, buttonText, null);
        }

        public async Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback)
        {
            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => TopPage.DisplayAlert(title, message, buttonText));
            // Runs only after the alert is closed, because the await completes when the user taps
            // the button.
            afterHideCallback?.Invoke();
        }

        public async Task<bool> ShowMessage(string message, string title, string buttonConfirmText, string buttonCancelText,
            Action<bool> afterHideCallback)
        {
            var confirmed = await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => TopPage.DisplayAlert(title, message, buttonConfirmText, buttonCancelText));
            // confirmed is true when the confirm button was tapped and false when cancel was
            // tapped.
            afterHideCallback?.Invoke(confirmed);
            return confirmed;
        }

        public Task ShowMessageBox(string message, string title)
        {
            return ShowMessage(message, title);
        }
    }
}
