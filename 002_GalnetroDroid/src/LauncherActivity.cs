using Android.App;
using Android.Content;
using Android.OS;

namespace Galnetro.Droid
{
    /// <summary>
    /// The app's entry: starts MainActivity with the extra it was opened with, then closes.
    /// </summary>
    [Activity(Label = "Gast App", Theme = "@style/MainTheme", MainLauncher = true, NoHistory = true)]
    public class LauncherActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var intent = new Intent(this, typeof(MainActivity));
            var pushMessageId = Intent?.GetStringExtra("OpenByWebView");
            if (pushMessageId != null)
                intent.PutExtra("OpenByWebView", pushMessageId);

            StartActivity(intent);
            Finish();
        }
    }
}
