using System;
using Bradelin.Mobile.Core.Storage.Models;
using Bradelin.Mobile.Modules.Login.Storage;

namespace Bradelin.Mobile.Modules.Login.Helpers
{
    public static class LoginHelper
    {
        /// <summary>
        /// The id this device uses for anonymous use: made once and kept in the app settings.
        /// </summary>
        public static string GetAnonymousDeviceId()
        {
            var settings = Login1Database.Instance.AppSettings;
            var stored = settings.GetByPk(AppSettingId.AnonymousDeviceId.ToString());
            if (stored != null && Guid.TryParse(stored.Value, out _))
                return stored.Value;

            var deviceId = Guid.NewGuid().ToString();
            settings.Save(new AppSetting { Id = AppSettingId.AnonymousDeviceId.ToString(), Value = deviceId });
            return deviceId;
        }
    }
}
