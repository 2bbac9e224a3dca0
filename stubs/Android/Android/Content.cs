// Stands in for Android.Content and Android.Content.PM (Mono.Android): Context, Intent, shared
// preferences (kept as files in the data folder), and the enums the app's attributes name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Galnetro.Stubs.Phone;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        Append = 32768
    }

    public class Context
    {
        /// <summary>The app's package: the name of the assembly holding its [Application] class.</summary>
        public string PackageName => global::Android.App.Application.Context?.GetType().Assembly.GetName().Name;

        /// <summary>The app's private files folder: data folder/files.</summary>
        public Java.IO.File FilesDir
        {
            get
            {
                var path = Path.Combine(DataFolder.Path, "files");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }

        /// <summary>
        /// The mode is ignored, and each call gives a new object that rereads the file; Android
        /// hands back one shared instance per name and, from Android 7, throws a SecurityException
        /// for the world-readable and world-writeable modes.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public void StartActivity(Intent intent) => Activities.Start(intent);
    }

    public class Intent
    {
        readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        /// <summary>The activity class this intent starts.</summary>
        public Type Component { get; }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value : null;
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
        void Apply();
    }

    /// <summary>Preferences in data folder/shared_prefs/NAME.xml, in Android's own file layout.</summary>
    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string _file;
        readonly Dictionary<string, string> _pending = new Dictionary<string, string>();

        public SharedPreferences(string name)
        {
            _file = Path.Combine(DataFolder.Path, "shared_prefs", name + ".xml");
        }

        Dictionary<string, string> Load() => File.Exists(_file)
            ? XDocument.Load(_file).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
            : new Dictionary<string, string>();

        public string GetString(string key, string defValue) => Load().TryGetValue(key, out var value) ? value : defValue;

        public ISharedPreferencesEditor Edit() => this;

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            _pending[key] = value;
            return this;
        }

        public bool Commit()
        {
            var values = Load();
            foreach (var pair in _pending)
                values[pair.Key] = pair.Value;
            _pending.Clear();
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            new XDocument(new XElement("map", values.Select(v => new XElement("string", new XAttribute("name", v.Key), v.Value)))).Save(_file);
            return true;
        }

        /// <summary>
        /// Apply writes the file at once here, where Android updates the values in memory at once
        /// and writes to disk in the background.
        /// </summary>
        public void Apply() => Commit();
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }
}
