/*
 * Platform push notification access: the device token and name, the badge count, the permission
 * state and key-value data from a received notification.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Bradelin.Mobile.Core.Interfaces;

namespace Bradelin.Mobile.Core.Services.Common
{
    public interface IPushNotificationService
    {
        Task<string> GetDeviceTokenAsync();
        Task<string> GetDeviceNameAsync();
        void SetApplicationBadgeCount(int count);
        int GetApplicationBadgeCount();
        bool HasPermission();
        Dictionary<string, string> GetValuesFromNotification(object notificationContent);
    }
}
