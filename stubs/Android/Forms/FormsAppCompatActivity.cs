// Stands in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity (loads the Forms application
// and hands the back key to its pages) and Forms.Init (installs the headless platform).
using System;
using System.Linq;
using Galnetro.Stubs.Phone;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        bool _started;

        /// <summary>Layout resources for the tab bar and toolbar (the text screen draws neither).</summary>
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        internal Application Application { get; private set; }

        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init before LoadApplication");
            Application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_started || Application == null)
                return;
            _started = true;
            Application.SendStart();
        }

        /// <summary>The top modal page (else the main page) may handle the back key, e.g. a
        /// NavigationPage pops; otherwise the activity finishes.</summary>
        public override void OnBackPressed()
        {
            var root = Application?.NavigationProxy.ModalStack.LastOrDefault() ?? Application?.MainPage;
            if (root != null && root.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            if (IsInitialized)
                return;
            HeadlessPlatform.Install();
            IsInitialized = true;
        }
    }
}
