// Stand-in for Xamarin.Essentials: the device's services that its netstandard build can't give off
// a phone. Preferences live in a JSON file, the network profiles and device come from this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();

        static string FilePath => Environment.GetEnvironmentVariable("ESSENTIALS_PREFERENCES") ?? "preferences.json";

        static Dictionary<string, object> Read() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
            : new Dictionary<string, object>();

        static void Write(string key, object value)
        {
            lock (gate)
            {
                var values = Read();
                values[key] = value;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
        }

        static object Find(string key)
        {
            lock (gate)
                return Read().TryGetValue(key, out var value) ? value : null;
        }

        public static bool ContainsKey(string key) => Find(key) != null;

        public static string Get(string key, string defaultValue) => (string)Find(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue) => (bool?)Find(key) ?? defaultValue;

        public static void Set(string key, string value) => Write(key, value);

        public static void Set(string key, bool value) => Write(key, value);

        public static void Clear()
        {
            lock (gate)
                File.Delete(FilePath);
        }
    }

    public enum ConnectionProfile { Unknown, Bluetooth, Cellular, Ethernet, WiFi }

    public static class Connectivity
    {
        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            (Environment.GetEnvironmentVariable("ESSENTIALS_CONNECTION_PROFILES") ?? "WiFi")
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(name => (ConnectionProfile)Enum.Parse(typeof(ConnectionProfile), name.Trim()));
    }

    public static class MainThread
    {
        /// <summary>
        /// Runs the action at once on whatever thread calls it. Xamarin.Essentials posts it to the
        /// main thread when called from another thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => action();

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            action();
            return Task.CompletedTask;
        }
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Gives the host's OS description, where Xamarin.Essentials gives the phone's model.
        /// </summary>
        public static string Model => RuntimeInformation.OSDescription;

        public static string Name => Environment.MachineName;
    }
}
