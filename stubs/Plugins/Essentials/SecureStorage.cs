// Stand-in for Xamarin.Essentials.SecureStorage: key/value pairs kept in a JSON file in the data folder.
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using Galnetro.Stubs.Plugins;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object Sync = new object();

        static readonly DataContractJsonSerializer Serializer = new DataContractJsonSerializer(
            typeof(Dictionary<string, string>), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });

        static string FilePath => Path.Combine(DeviceSettings.DataFolder, "secure-storage.json");

        public static Task<string> GetAsync(string key)
        {
            lock (Sync)
            {
                Load().TryGetValue(key, out var value);
                return Task.FromResult(value);
            }
        }

        /// <summary>
        /// A null value is stored here as it is, unlike Xamarin.Essentials, which throws for it.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            lock (Sync)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (Sync)
            {
                var values = Load();
                if (!values.Remove(key))
                    return false;
                Save(values);
                return true;
            }
        }

        public static void RemoveAll()
        {
            lock (Sync)
                File.Delete(FilePath);
        }

        static Dictionary<string, string> Load()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            using (var stream = File.OpenRead(FilePath))
                return (Dictionary<string, string>)Serializer.ReadObject(stream);
        }

        /// <summary>
        /// The values are written as plain JSON text, unlike Xamarin.Essentials, which keeps them
        /// in the platform keychain or keystore.
        /// </summary>
        static void Save(Dictionary<string, string> values)
        {
            using (var stream = File.Create(FilePath))
                Serializer.WriteObject(stream, values);
        }
    }
}
