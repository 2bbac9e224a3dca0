/*
 * Hosts the Xamarin.Forms app in a portrait-only activity. On creation it first starts App Center
 * with Analytics and Crashes. It then registers the localization, encoding and push notification
 * services in SimpleIoc, each only if it is not already there. Next it initializes Essentials,
 * Forms, Maps and ZXing, and loads the App with the "OpenByWebView" intent extra. Permission
 * results are passed to three separate handlers. The back button does nothing while the guest
 * station list page is on top of the navigation stack.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

using Galnetro.Droid;

using GalaSoft.MvvmLight.Ioc;

using Plugin.CurrentActivity;

using Bradelin.Mobile.Core.Services.Common;
using Bradelin.Mobile.Core.Services.I18n;
using Bradelin.Mobile.Plugin.Platform;
using Bradelin.Mobile.Plugin.PushNotification;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using ZXing.Net.Mobile.Android;

using PermissionsImplementation = Plugin.Permissions.PermissionsImplementation;
using MicrosoftAppCenter = Microsoft.AppCenter.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Galnetro.Droid
{
    /// <summary>
    /// Screen-size changes are handled by the activity instead of recreating it, and MainLauncher
    /// is false, so this is not the launcher entry.
    /// </summary>
    [Activity(Label = "Gast App", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait, MainLauncher = false, WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            #region App Center initialisieren

            MicrosoftAppCenter.Start("YOUR_APPCENTER_APP_SECRET",
                typeof(Analytics), typeof(Crashes));

            #endregion


            // Both layout resources are set before base.OnCreate, which builds the tab bar and
            // toolbar from them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            // SimpleIoc refuses a second factory for the same interface, so the guards let
            // OnCreate run again when the activity is recreated. The true argument builds each
            // instance at once.
            if (!SimpleIoc.Default.IsRegistered<ILocalizationService>())
            {
                SimpleIoc.Default.Register<ILocalizationService>(() => new LocalizationService(), true);
            }

            if (!SimpleIoc.Default.IsRegistered<IEncodingService>())
            {
                SimpleIoc.Default.Register<IEncodingService>(() => new EncodingService(), true);
            }

            if(!SimpleIoc.Default.IsRegistered<IPushNotificationService>())
            {
                SimpleIoc.Default.Register<IPushNotificationService>(() => new Sofa1PushNotificationPlugin(), true);
            }

            // The services are registered before LoadApplication, so the App can resolve them as
            // soon as it is constructed.
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            global::Xamarin.FormsMaps.Init(this, savedInstanceState);

            Xamarin.Essentials.VersionTracking.Track();

            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            CrossCurrentActivity.Current.Activity = this;
            // A missing extra becomes an empty string, so App always receives a non-null id.
            var pushMessageId = Intent.GetStringExtra("OpenByWebView") ?? string.Empty;
            LoadApplication(new App(pushMessageId));

        }

        /// <summary>
        /// The same result goes to all three permission handlers in turn, and the base class gets
        /// it last.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnBackPressed()
        {
            // The top page of the stack, or null if the stack is empty; in that case the default
            // back handling runs.
            var page = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
            if (page is Galnetro.Views.GuestStationListPage)
                return;
            base.OnBackPressed();
        }
    }
}
