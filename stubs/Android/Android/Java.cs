// Stands in for Java.IO.File (Mono.Android) and AndroidX.Core.App.NotificationManagerCompat
// (Xamarin.AndroidX.Core): the members 002_GalnetroDroid calls.
using System;

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }
}

namespace AndroidX.Core.App
{
    public sealed class NotificationManagerCompat
    {
        NotificationManagerCompat()
        {
        }

        public static NotificationManagerCompat From(global::Android.Content.Context context) => new NotificationManagerCompat();

        /// <summary>The user allows notifications unless GALNETRO_NOTIFICATIONS=denied.</summary>
        public bool AreNotificationsEnabled() =>
            !string.Equals(Environment.GetEnvironmentVariable("GALNETRO_NOTIFICATIONS"), "denied", StringComparison.OrdinalIgnoreCase);
    }
}
