/*
 * Holds app-wide state for the running process: a key/value settings map kept in memory, the
 * vendor API key, the current environment with its API address, and a flag that prevents sleep.
 * Auto-navigation data and deep-link values go into the map kept in memory and are lost when the
 * process ends. The current station id goes through the login database, so it survives a restart.
 * Changing the vendor key or the environment sends a MessagingCenter message, so subscribers get
 * the new value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bradelin.Mobile.Core.Messages;
using Bradelin.Mobile.Core.Storage.Models;
using Bradelin.Mobile.Modules.Login.Storage;
using Xamarin.Forms;

namespace Bradelin.Mobile.Core.Helpers
{
    /// <summary>
    /// App-wide settings of the running app: vendor api key, environment and its api address, station
    /// to open. Settings live for the process; "Db" settings in the login database.
    /// </summary>
    public class AppHelper : IAppHelper
    {
        private readonly Dictionary<string, object> _settings = new Dictionary<string, object>();
        private readonly Uri _productionApiUrl;
        private readonly Uri _developmentApiUrl;
        private Guid _vendorApiKey;
        /// <summary>
        /// Stays Production until SetEnvironment or ChangeEnvironment is called, and GetApiUrl
        /// follows it.
        /// </summary>
        private Environment _environment = Environment.Production;
        private bool _preventSleep;

        public AppHelper(string appName, Guid vendorApiKey, Uri productionApiUrl, Uri developmentApiUrl)
        {
            AppName = appName;
            _vendorApiKey = vendorApiKey;
            _productionApiUrl = productionApiUrl;
            _developmentApiUrl = developmentApiUrl;
        }

        public string AppName { get; }

        public string GetAppSettingValue(string key) => GetAppSetting(key)?.ToString();

        public void AddAutoNavigateStation(string stationId) => SetAppSetting("AutoNavigateStation", stationId);

        /// <summary>
        /// True only when the stored value parses as an int. A missing or non-numeric value gives
        /// false and sets stationId to 0.
        /// </summary>
        public bool GetAutoNavigateStation(out int stationId) => int.TryParse(GetAppSettingValue("AutoNavigateStation"), out stationId);

        public void AddAutoNavigateNotificationType(string notificationType) => SetAppSetting("AutoNavigateNotificationType", notificationType);

        public void AddAutoNavigationProperties(string stationId, string notificationType)
        {
            AddAutoNavigateStation(stationId);
            AddAutoNavigateNotificationType(notificationType);
        }

        /// <summary>
        /// Both parts must be present: a station that parses as an int and a notification type that
        /// is not null.
        /// </summary>
        public bool HasAutoNavigateProperties() => GetAutoNavigateStation(out _) && GetAppSetting("AutoNavigateNotificationType") != null;

        public string GetFontFamily() => Font.Default.FontFamily;

        public void OpenOnOSMap(string displayname, string address, double lat, double lng)
        {
            // The coordinates are formatted with the invariant culture, so a locale that uses a
            // comma as decimal separator cannot break the geo URI. The query falls back from
            // address to display name to an empty string. Example: 47.5, 9.7 gives
            // geo:47.5,9.7?q=...
            Device.OpenUri(new Uri($"geo:{lat.ToString(System.Globalization.CultureInfo.InvariantCulture)},{lng.ToString(System.Globalization.CultureInfo.InvariantCulture)}?q={Uri.EscapeDataString(address ?? displayname ?? string.Empty)}"));
        }

        public Task HandleIncomingDeepLink(string name, string value)
        {
            // The deep link's name is used as the settings key, so it overwrites any setting of
            // the same name held in memory, AutoNavigateStation included.
            SetAppSetting(name, value);
            return Task.CompletedTask;
        }

        public void SetPageTitle(Page page, string title, string backButtonTitle = "", bool setHasBackButton = true)
        {
            page.Title = title;
            NavigationPage.SetBackButtonTitle(page, backButtonTitle);
            NavigationPage.SetHasBackButton(page, setHasBackButton);
        }

        public void PreventSleepAction(bool prevent) => _preventSleep = prevent;

        public bool IsPreventSleepActionActive() => _preventSleep;

        public Thickness BottomSafeThickness() => new Thickness(0);

        public void SetAppSetting(string key, object value) => _settings[key] = value;

        public object GetAppSetting(string setting) => _settings.TryGetValue(setting, out var value) ? value : null;

        public void RemoveAppSetting(string setting) => _settings.Remove(setting);

        public void SetDbAppSetting(string key, string value) => Login1Database.Instance.AppSettings.Save(new AppSetting { Id = key, Value = value });

        public string GetDbAppSetting(string key) => Login1Database.Instance.AppSettings.GetByPk(key)?.Value;

        public void RemoveDbAppSetting(string key)
        {
            var setting = Login1Database.Instance.AppSettings.GetByPk(key);
            if (setting != null)
                Login1Database.Instance.AppSettings.Delete(setting);
        }

        /// <summary>
        /// Gives 0 when no station is stored or the stored text is not a number.
        /// </summary>
        public int GetStationId() => int.TryParse(GetDbAppSetting(AppSettingId.CurrentStationId.ToString()), out var id) ? id : 0;

        public void SetStationId(int stationId) => SetDbAppSetting(AppSettingId.CurrentStationId.ToString(), stationId.ToString());

        public void UnsetStationId() => RemoveDbAppSetting(AppSettingId.CurrentStationId.ToString());

        public void SetVendorApiKey(Guid vendorApiKey)
        {
            _vendorApiKey = vendorApiKey;
            MessagingCenter.Send(new SetVendorApiKeyMessage(vendorApiKey), nameof(SetVendorApiKeyMessage));
        }

        public Guid GetVendorApiKey() => _vendorApiKey;

        public void SetGeoblocking(bool isEnabled) => SetAppSetting("Geoblocking", isEnabled);

        /// <summary>
        /// Only a stored bool true counts as enabled. A missing setting, or one of another type,
        /// reads as disabled.
        /// </summary>
        public bool GeoblockingEnabled() => GetAppSetting("Geoblocking") is bool enabled && enabled;

        /// <summary>
        /// Switches the environment without telling anyone. ChangeEnvironment also sends out the
        /// new API address.
        /// </summary>
        public void SetEnvironment(Environment environment) => _environment = environment;

        public void ChangeEnvironment(Environment environment)
        {
            SetEnvironment(environment);
            // GetApiUrl is read after SetEnvironment, so the message carries the new environment's
            // address.
            MessagingCenter.Send(new SetEnvironmentMessage { Environment = environment, HttpApiAddress = GetApiUrl() }, nameof(SetEnvironmentMessage));
        }

        public Environment GetEnvironment() => _environment;

        public Uri GetApiUrl() => _environment == Environment.Production ? _productionApiUrl : _developmentApiUrl;
    }
}
