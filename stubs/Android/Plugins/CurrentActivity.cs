// Stands in for Plugin.CurrentActivity: CrossCurrentActivity.Current keeps the activity in front,
// following the activities once Init(Application) has been called.
using Android.App;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        void Init(Application application);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    sealed class CurrentActivityImplementation : ICurrentActivity
    {
        Application _application;

        public Activity Activity { get; set; }

        public void Init(Application application)
        {
            if (_application != null)
                return;
            _application = application;
            Application.ActivityResumed += activity => Activity = activity;
        }
    }
}
