// Part of the device (stands in for Android's main looper and for the data folder the app's files
// live in): one UI thread with a queue of work and the SynchronizationContext awaits resume on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Galnetro.Stubs.Phone
{
    public sealed class Looper : SynchronizationContext
    {
        readonly object _lock = new object();
        readonly Queue<Action> _queue = new Queue<Action>();
        readonly Thread _thread;

        /// <summary>Makes the calling thread the UI thread.</summary>
        public Looper()
        {
            _thread = Thread.CurrentThread;
            Main = this;
            SetSynchronizationContext(this);
        }

        public static Looper Main { get; private set; }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public void Post(Action action)
        {
            lock (_lock)
            {
                _queue.Enqueue(action);
                Monitor.PulseAll(_lock);
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw error;
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the next queued piece of work; false when there is none.</summary>
        internal bool RunOne()
        {
            Action action;
            lock (_lock)
            {
                if (_queue.Count == 0)
                    return false;
                action = _queue.Dequeue();
            }
            action();
            return true;
        }

        /// <summary>Sleeps until work arrives, Wake is called or the time is up.</summary>
        internal void Wait(int milliseconds)
        {
            lock (_lock)
                if (_queue.Count == 0)
                    Monitor.Wait(_lock, Math.Max(1, milliseconds));
        }

        internal void Wake()
        {
            lock (_lock)
                Monitor.PulseAll(_lock);
        }
    }

    /// <summary>GALNETRO_DATA_DIR, else galnetro-data under the current folder.</summary>
    public static class DataFolder
    {
        public static string Path
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("GALNETRO_DATA_DIR");
                path = System.IO.Path.GetFullPath(string.IsNullOrEmpty(path) ? "galnetro-data" : path);
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
