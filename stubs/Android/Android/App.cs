// Stands in for Android.App (Mono.Android): Activity, Application and the [Activity]/[Application]
// attributes, as far as 002_GalnetroDroid and the device use them.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Galnetro.Stubs.Phone;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
    }

    public class Application : Context
    {
        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
            Context = this;
        }

        /// <summary>The application context, set when the system creates the application.</summary>
        public static Context Context { get; private set; }

        /// <summary>Activities tell the application when they come to the front (what
        /// Application.ActivityLifecycleCallbacks report on Android).</summary>
        internal static event Action<Activity> ActivityResumed;

        internal static void OnActivityResumed(Activity activity) => ActivityResumed?.Invoke(activity);

        // Android's Application.onCreate has nothing of its own to do.
        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        bool _baseOnCreateCalled;

        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) => _baseOnCreateCalled = true;

        // Android's Activity.onStart has nothing the device needs.
        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume() => Application.OnActivityResumed(this);

        /// <summary>The back key: by default the activity finishes.</summary>
        public virtual void OnBackPressed() => Finish();

        // Android's default ignores a permission result; the app's override forwards it.
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            Activities.Remove(this);
        }

        /// <summary>What the system does to bring up a started activity.</summary>
        internal void Create()
        {
            OnCreate(null);
            if (!_baseOnCreateCalled)
                throw new InvalidOperationException($"Activity {GetType().Name} did not call through to base.OnCreate()");
            OnStart();
            OnResume();
        }

        internal void Resume() => OnResume();
    }
}
