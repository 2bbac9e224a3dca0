/*
 * Checks through the registered push notification service whether push is allowed, and on the
 * first refusal on a device shows an error dialog, opens the app settings and records in secure
 * storage that this warning was shown. Later refusals only write a log entry. In every path
 * without an exception, the permission is queried again and that answer is returned. Any exception
 * is logged and the method returns false.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Galnetro.Core.i18n;
using Galnetro.I18n;
using Plugin.Permissions;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Logging.Enums;
using Bradelin.Mobile.Core.Services.Common;
using Bradelin.Mobile.Core.Services.Exceptions;
using Xamarin.Essentials;

namespace Galnetro.Services
{
    /// <summary>
    /// Check if device has push permitted
    /// </summary>
    public static class PushPermissionService
    {
        #region Fields
        /// <summary>
        /// Key for local storage
        /// </summary>
        private const string StorageKey = "PushWarningShowed";
        #endregion

        #region Methods
        public static async Task<bool> PermissionCheck()
        {
            try
            {
                if (SimpleIoc.Default.GetInstance<IPushNotificationService>().HasPermission()) return true;

                // Check if permission disabled warning has been shown on this device
                var warningShown = await SecureStorage.GetAsync(StorageKey);

                // A null value means the key was never written on this device. Any stored value,
                // not only "true", leads to the log-only branch.
                if (warningShown == null)
                {
                    // Show native warning
                    await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowError(TranslationResources.PushnotificationDisabled, CoreResources.InfoTitle, CoreResources.Ok);
                    CrossPermissions.Current.OpenAppSettings();
                    //Save to storage that warning has been shown
                    await SecureStorage.SetAsync(StorageKey, "true");
                }
                else
                {
                    LogService.Instance.LogError("PushnotificationCheck failed. Warning ignored", EnLogSource.System);
                }

                // This asks the service again rather than reusing the first answer, so a change
                // made in the settings page can be picked up here.
                return SimpleIoc.Default.GetInstance<IPushNotificationService>().HasPermission();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Log(ex);
            }

            return false;
        }
        #endregion
    }
}
