/*
 * Contracts for app-wide helpers: stored settings, auto-navigation to a station or notification
 * type, deep links, page titles, sleep prevention, safe-area insets, and the selected station,
 * vendor key, geoblocking flag and environment. The environment setting feeds GetApiUrl.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xamarin.Forms;

// ReSharper disable InconsistentNaming

namespace Bradelin.Mobile.Core.Helpers
{
    /// <summary>
    /// This two-value enum is separate from EnEnvironment, and inside this namespace it hides
    /// System.Environment.
    /// </summary>
    public enum Environment
    {
        Development,
        Production
    }

    public interface IAppHelper
    {
        string GetAppSettingValue(string key);

        void AddAutoNavigateStation(string stationId);
        /// <summary>
        /// The station id comes back through an out parameter beside a bool result, so callers
        /// should check the result before using it.
        /// </summary>
        bool GetAutoNavigateStation(out int stationId);
        void AddAutoNavigateNotificationType(string notificationType);
        void AddAutoNavigationProperties(string stationId, string notificationType);

        bool HasAutoNavigateProperties();
        string GetFontFamily();

        void OpenOnOSMap(string displayname, string address, double lat, double lng);

        string AppName { get; }

        Task HandleIncomingDeepLink(string name, string value);
        /// <summary>
        /// Default parameter values are compiled into callers, so changing them needs callers
        /// rebuilt.
        /// </summary>
        void SetPageTitle(Page page, string title, string backButtonTitle = "", bool setHasBackButton = true);
        void PreventSleepAction(bool prevent);
        bool IsPreventSleepActionActive();
        Thickness BottomSafeThickness();

        /// <summary>
        /// Plain app settings take object values, while the Db variants take and return strings;
        /// both are keyed by string.
        /// </summary>
        void SetAppSetting(string key, object value);
        object GetAppSetting(string setting);
        void RemoveAppSetting(string setting);
        void SetDbAppSetting(string key, string value);
        string GetDbAppSetting(string key);
        void RemoveDbAppSetting(string key);
        int GetStationId();
        void SetStationId(int stationId);
        void UnsetStationId();
        void SetVendorApiKey(Guid vendorApiKey);
        Guid GetVendorApiKey();
        void SetGeoblocking(bool isEnabled);
        bool GeoblockingEnabled();
        void SetEnvironment(Environment environment);
        void ChangeEnvironment(Environment environment);
        Environment GetEnvironment();

        Uri GetApiUrl();
    }
}
