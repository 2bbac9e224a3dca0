// Stands in for Plugin.FirebasePushNotification (Android side): the manager's settings and Initialize,
// and CrossFirebasePushNotification.Current with its events. Tokens come from Firebase.Iid; the
// device's `push TAG` command delivers a message.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Extensions;
using Firebase.Iid;
using Galnetro.Stubs.Phone;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier = "")
        {
            Data = data;
            Identifier = identifier;
        }

        public IDictionary<string, object> Data { get; }
        public string Identifier { get; }
    }

    public interface IFirebasePushNotification
    {
        string Token { get; }
        event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
    }

    public static class CrossFirebasePushNotification
    {
        internal static readonly FirebasePushNotificationImplementation Implementation = new FirebasePushNotificationImplementation();

        public static IFirebasePushNotification Current => Implementation;
    }

    sealed class FirebasePushNotificationImplementation : IFirebasePushNotification
    {
        public string Token { get; private set; }

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        internal void RaiseTokenRefresh(string token)
        {
            Token = token;
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }

        internal void RaiseNotificationReceived(IDictionary<string, object> data) =>
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
    }

    public static class FirebasePushNotificationManager
    {
        public static Type NotificationActivityType { get; set; }
        public static string DefaultNotificationChannelId { get; set; } = "FirebasePushNotificationChannel";
        public static string DefaultNotificationChannelName { get; set; } = "General";
        public static global::Android.Graphics.Color Color { get; set; }

        /// <summary>Registers with Firebase: the token arrives later on the UI thread as OnTokenRefresh
        /// (so handlers attached right after Initialize get it).</summary>
        public static async void Initialize(Context context, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            // createDefaultNotificationChannel is ignored here, whereas the plugin creates a
            // notification channel from DefaultNotificationChannelId and
            // DefaultNotificationChannelName on Android 8 and later.
            if (resetToken)
                FirebaseInstanceId.DeleteToken();
            if (!autoRegistration)
                return;
            var token = (await FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>()).Token;
            Looper.Main.Post(() => CrossFirebasePushNotification.Implementation.RaiseTokenRefresh(token));
        }
    }
}
