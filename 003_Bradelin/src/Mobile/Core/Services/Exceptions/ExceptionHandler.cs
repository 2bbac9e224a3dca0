/*
 * Acts as the central sink for exceptions: each call writes the error to the app log, and may also
 * echo it to the console, report it to App Center Crashes and show an error dialog. Two static
 * flags decide at call time whether the console output and crash tracking happen. The dialog
 * service is resolved from the SimpleIoc container, so alerts only appear once a dialog service
 * has been registered there.
 */
using System;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.AppCenter.Crashes;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Logging.Enums;
using Bradelin.Mobile.Core.Services.Common;
using Galnetro.Core.i18n;
using System.Linq;

namespace Bradelin.Mobile.Core.Services.Exceptions
{
    public static class ExceptionHandler
    {
        /// <summary>
        /// These are matched exactly against the exception's short type name, so a subclass with a
        /// different name is still tracked.
        /// </summary>
        private static readonly string[] NoTrackableExceptionTypes = new[]
        {
            "NoConnectionException",
            "TaskCanceledException",
            "HttpRequestException",
            "ActivationException"
        };

        public static bool IsTrackException { get; set; }

        [Obsolete]
        public static bool IsLogException { get; set; }

        public static void Log(
            Exception ex,
            bool alertError = false,
            string customErrorMessage = null,
            string customErrorTitle = null,
            string customErrorConfirmButtonText = null)
        {
            LogService.Instance.LogError(ex, EnLogSource.System);

            if (IsLogException)
            {
                System.Console.WriteLine(ex);
                System.Console.WriteLine(ex.GetType().Name);
            }

            if (IsTrackException && !NoTrackableExceptionTypes.Any(p => p.Equals(ex.GetType().Name)))
            {
                Crashes.TrackError(ex);
            }

            if (!alertError)
                return;

            var errorMessage = ex.Message;

            // Message priority is a non-empty custom text first, then the exception's own message,
            // then the generic resource text.
            if (!string.IsNullOrEmpty(customErrorMessage))
                errorMessage = customErrorMessage;

            if (string.IsNullOrEmpty(errorMessage))
                errorMessage = CoreResources.ErrorMessage;

            // ?? replaces only null, so an empty title or button text is passed through unchanged.
            var title = customErrorTitle ?? CoreResources.ErrorTitle;
            var confirmButtonText = customErrorConfirmButtonText ?? CoreResources.Ok;

            // Without a registered dialog service the alert is skipped, after logging and tracking
            // have already run.
            if (!SimpleIoc.Default.IsRegistered<ISofa1DialogService>())
                return;

            var dialogService = SimpleIoc.Default.GetInstance<ISofa1DialogService>();
            dialogService.ShowError(errorMessage, title, confirmButtonText, null);
        }

        public static void LogUnhandledException(Exception ex, bool alertError = false)
        {
            // A fresh GUID in hyphenated D format is placed into the resource message. It reaches
            // only the dialog text; the log entry receives the exception itself.
            var errorCode = Guid.NewGuid().ToString("D");
            Log(
                ex,
                alertError,
                string.Format(CoreResources.ExceptionUnhandledExceptionMessage, errorCode),
                null,
                null);
        }
    }
}
