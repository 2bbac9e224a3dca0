// Does Android's part for 002_GalnetroDroid: creates the [Application] class and calls OnCreate, starts
// the launcher activity (MainLauncher = true) with its Intent, and runs the device on stdin/stdout.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Runtime;
using Galnetro.Stubs.Phone;

static class Program
{
    static int Main()
    {
        var types = Assembly.Load("Galnetro.Droid").GetTypes();
        var applicationType = types.Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
        var launcherType = types.SingleOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
            ?? throw new InvalidOperationException("Galnetro.Droid has no activity with MainLauncher = true");

        Phone.Run(() =>
        {
            var application = (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            application.StartActivity(new Intent(application, launcherType));
        });
        return 0;
    }
}
