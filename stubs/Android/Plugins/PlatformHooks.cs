// Stands in for the Android entry points of Xamarin.Essentials (Platform), Plugin.Permissions
// (PermissionsImplementation), ZXing.Net.Mobile (PermissionsHandler, Forms.Android.Platform) and
// Xamarin.Forms.Maps (FormsMaps): the calls MainActivity makes. Permission results are kept in
// PermissionResults, which is what each library learns from them.
using System.Collections.Generic;
using global::Android.App;
using global::Android.OS;
using global::Android.Content.PM;
using global::Android.Runtime;

namespace Galnetro.Stubs.Phone
{
    /// <summary>The last answer the user gave for each Android permission.</summary>
    public static class PermissionResults
    {
        static readonly Dictionary<string, Permission> Results = new Dictionary<string, Permission>();

        public static void Record(string[] permissions, Permission[] grantResults)
        {
            for (var i = 0; i < permissions.Length && i < grantResults.Length; i++)
                Results[permissions[i]] = grantResults[i];
        }

        public static Permission? Get(string permission) => Results.TryGetValue(permission, out var result) ? result : (Permission?)null;
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) =>
            Galnetro.Stubs.Phone.PermissionResults.Record(permissions, grantResults);
    }
}

namespace Plugin.Permissions
{
    public sealed class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) =>
            Galnetro.Stubs.Phone.PermissionResults.Record(permissions, grantResults);
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) =>
            Galnetro.Stubs.Phone.PermissionResults.Record(permissions, grantResults);
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        /// <summary>True once the scanner's platform part is set up; the device's camera serves a
        /// ZXingScannerPage only then.</summary>
        public static bool IsInitialized { get; private set; }

        public static void Init() => IsInitialized = true;
    }
}

namespace Xamarin
{
    public static class FormsMaps
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Sets up Xamarin.Forms.Maps; the app shows no Xamarin.Forms.Maps map (its maps are Syncfusion's).</summary>
        public static void Init(Activity activity, Bundle bundle) => IsInitialized = true;
    }
}
