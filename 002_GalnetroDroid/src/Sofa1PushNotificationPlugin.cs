using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using AndroidX.Core.App;
using Bradelin.Mobile.Core.Services.Common;

namespace Bradelin.Mobile.Plugin.PushNotification
{
    /// <summary>
    /// Push on Android: the token that MainApplication keeps under "registrationId", the
    /// notification permission and the data of a notification.
    /// </summary>
    public class Sofa1PushNotificationPlugin : IPushNotificationService
    {
        private int _badgeCount;

        private static Context Context => Android.App.Application.Context;

        public Task<string> GetDeviceTokenAsync()
        {
            var prefs = Context.GetSharedPreferences(Context.PackageName, FileCreationMode.Private);
            return Task.FromResult(prefs.GetString("registrationId", null));
        }

        public Task<string> GetDeviceNameAsync()
        {
            return Task.FromResult(Android.OS.Build.Model);
        }

        // Android shows no badge count of its own; the app keeps it.
        public void SetApplicationBadgeCount(int count)
        {
            _badgeCount = count;
        }

        public int GetApplicationBadgeCount()
        {
            return _badgeCount;
        }

        public bool HasPermission()
        {
            return NotificationManagerCompat.From(Context).AreNotificationsEnabled();
        }

        public Dictionary<string, string> GetValuesFromNotification(object notificationContent)
        {
            return (notificationContent as IDictionary<string, object>)?.ToDictionary(p => p.Key, p => p.Value?.ToString())
                   ?? new Dictionary<string, string>();
        }
    }
}
