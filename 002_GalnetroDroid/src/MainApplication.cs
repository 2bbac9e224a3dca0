/*
 * Starts the Android application and wires Firebase push notifications into it. OnCreate sets up
 * the current-activity plugin and makes MainActivity the notification target. On Android 8+ it
 * also names a default channel, then sets the accent color, initializes the manager and subscribes
 * three event handlers. A received push carrying a "tag" entry is parsed from comma-separated
 * key:value pairs into a GuestWarning. The warning is saved to the guest database and then
 * broadcast through MessagingCenter. A token refresh stores the current token in private
 * preferences, while an opened notification is only logged.
 */
using System;

using Android.App;
using Android.OS;
using Android.Runtime;
using Firebase.Iid;
using Galnetro.Model;
using Galnetro.Storage;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Logging.Enums;
using Android.Gms.Extensions;
using Android.Content;
using Galnetro.Messages;
using Bradelin.Mobile.Core.Services.Exceptions;
using Xamarin.Forms;

namespace Galnetro.Droid
{
    /// <summary>
    /// Debuggable is fixed to false for every build.
    /// </summary>
    [Application(Debuggable = false)]
    public class MainApplication : global::Android.App.Application
    {
        /// <summary>
        /// Xamarin.Android calls this constructor to wrap the Java-side application object, so it
        /// must keep this signature.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        private void CurrentOnNotificationOpened(object source, FirebasePushNotificationResponseEventArgs firebasePushNotificationResponseEventArgs)
        {
            LogService.Instance.LogDebug("OnNotificationOpened");
        }

        private async void CurrentOnNotificationReceived(object source, FirebasePushNotificationDataEventArgs firebasePushNotificationDataEventArgs)
        {
            LogService.Instance.LogDebug("Received Push");

            try
            {
                // A push without a "tag" entry is ignored; nothing is saved or broadcast.
                if (firebasePushNotificationDataEventArgs.Data.ContainsKey("tag"))
                {
                    var guestWarning = new GuestWarning();

                    var dataString = firebasePushNotificationDataEventArgs.Data["tag"].ToString();

                    // For example, "StationId:12, Name:Hall" splits into "StationId:12" and "
                    // Name:Hall", and each piece is trimmed before use.
                    var dataList = dataString.Trim().Split(',');

                    for (var i = 0; i < dataList.Length; i++)
                    {
                        // This skips the empty pieces left by doubled or trailing commas.
                        if (!string.IsNullOrEmpty(dataList[i].Trim()))
                        {
                            // Every colon splits the entry. "WarningStart:D 10:30:00" gives
                            // "WarningStart", "D 10", "30" and "00", and the date cases join parts
                            // 1 to 3 back together. Unknown keys match no case and are ignored.
                            var point = dataList[i].Trim().Split(':');
                            switch (point[0])
                            {
                                case "StationId":
                                    // A malformed number or Guid throws here, which jumps to the
                                    // catch, so nothing from that push is saved.
                                    guestWarning.StationId = int.Parse(point[1]);
                                    break;

                                case "RegistrationId":
                                    guestWarning.RegistrationId = Guid.Parse(point[1]);
                                    break;

                                case "Hash":
                                    guestWarning.Hash = point[1];
                                    break;

                                case "Name":
                                    guestWarning.StationName = point[1];
                                    break;

                                case "WarningStart":
                                    var dateStringStart = point[1] + ":" + point[2] + ":" + point[3];
                                    // Convert.ToDateTime parses with the current culture, so the
                                    // accepted date format depends on the device locale.
                                    guestWarning.WarningStart = Convert.ToDateTime(dateStringStart);
                                    break;

                                case "WarningEnd":
                                    var dateStringEnd = point[1] + ":" + point[2] + ":" + point[3];
                                    guestWarning.WarningEnd = Convert.ToDateTime(dateStringEnd);
                                    break;
                            }
                        }
                    }

                    // The message is sent only after the save has finished.
                    await Guest1Database.Instance.SaveGuestWarningAsync(guestWarning);

                    // The message type's name is used as the MessagingCenter key, so subscribers
                    // must use the same string.
                    MessagingCenter.Send(new GuestWarningMessage { GuestWarning = guestWarning }, nameof(GuestWarningMessage));
                }
            }
            catch (Exception e)
            {
                // Because this handler is async void, every parse or save error has to be logged
                // here.
                LogService.Instance.LogError(e);
                return;
            }
        }

        private async void CurrentOnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs firebasePushNotificationTokenEventArgs)
        {

            // The token is read again from Firebase rather than taken from the event. It is
            // committed synchronously to the app-private preferences under "registrationId".
            // This is async void, so a failed lookup is caught and logged here.
            try
            {
                var token = (await FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>()).Token;
                LogService.Instance.LogInfo("Refreshed token");

                // The preferences file is named after the package and opened in private mode.
                var prefs = GetSharedPreferences(global::Android.App.Application.Context.PackageName, FileCreationMode.Private);
                var editor = prefs.Edit();
                editor.PutString("registrationId", token);
                editor.Commit();
            }
            catch (Exception e)
            {
                LogService.Instance.LogError(e);
            }
        }

        public override void OnCreate()
        {
            base.OnCreate();

            CrossCurrentActivity.Current.Init(this);

            try
            {
                LogService.Instance.LogDebug("init push token");

                // Tapping a notification opens MainActivity.
                FirebasePushNotificationManager.NotificationActivityType = typeof(MainActivity);

                // Notification channels exist only from Android 8 (API 26) on, so older versions
                // skip them.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    FirebasePushNotificationManager.DefaultNotificationChannelId = "DefaultChannel";
                    FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
                }

                FirebasePushNotificationManager.Color = global::Android.Graphics.Color.Rgb(59, 86, 111);

                FirebasePushNotificationManager.Initialize(this, false, true, true);

                // The handlers are attached only after Initialize; if anything above throws, the
                // catch logs it and no handler is subscribed.
                CrossFirebasePushNotification.Current.OnTokenRefresh += CurrentOnTokenRefresh;
                CrossFirebasePushNotification.Current.OnNotificationReceived += CurrentOnNotificationReceived;
                CrossFirebasePushNotification.Current.OnNotificationOpened += CurrentOnNotificationOpened;
            }
            catch (Exception e)
            {
                ExceptionHandler.Log(e);
            }

        }
    }
}
