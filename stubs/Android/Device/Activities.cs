// Part of the device (stands in for Android's activity manager): starts activities with their Intent,
// keeps them in a stack and brings the one below back when the top one finishes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Galnetro.Stubs.Phone
{
    public static class Activities
    {
        static readonly List<Activity> Stack = new List<Activity>();

        public static Activity Top => Stack.LastOrDefault();

        public static int Count => Stack.Count;

        /// <summary>Creates the activity at once; like Android it runs OnCreate, OnStart and OnResume
        /// afterwards on the UI thread.</summary>
        public static void Start(Intent intent)
        {
            if (intent.Component == null || !typeof(Activity).IsAssignableFrom(intent.Component))
                throw new ArgumentException("The intent names no activity", nameof(intent));
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            var previous = Top;
            Stack.Add(activity);
            Looper.Main.Post(() =>
            {
                if (!activity.IsFinishing)
                    activity.Create();
                // A NoHistory activity goes once the user has left it.
                if (previous?.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                    previous.Finish();
            });
        }

        internal static void Remove(Activity activity)
        {
            var wasTop = activity == Top;
            Stack.Remove(activity);
            if (Stack.Count == 0)
                Screen.Print("device: app closed");
            else if (wasTop)
                Looper.Main.Post(() => Top?.Resume());
        }

        internal static void FinishAll()
        {
            foreach (var activity in Stack.ToList())
                activity.Finish();
        }
    }
}
