/*
 * Stand-in for Xam.Plugins.Settings: CrossSettings.Current keeps bool, int and string values in the
 * JSON file that SETTINGS_FILE names (in memory when it names none), so they survive a restart.
 */
using System;
using System.IO;
using Android;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        string GetValueOrDefault(string key, string defaultValue);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : ISettings
    {
        readonly JObject _memory = new JObject();

        public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);
        public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue);
        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);
        public bool AddOrUpdateValue(string key, bool value) => Set(key, value);
        public bool AddOrUpdateValue(string key, int value) => Set(key, value);
        public bool AddOrUpdateValue(string key, string value) => Set(key, value);

        static string Path => Environment.GetEnvironmentVariable("SETTINGS_FILE");

        /// <summary>
        /// The whole JSON file is read again on every get and set, and a missing file counts as an
        /// empty object. The library instead keeps values in Android's shared preferences.
        /// </summary>
        JObject Read(string path) => string.IsNullOrEmpty(path) ? _memory : File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();

        T Get<T>(string key, T defaultValue)
        {
            lock (_memory)
            {
                var value = Read(Path)[key];
                return value == null ? defaultValue : value.ToObject<T>();
            }
        }

        /// <summary>A null value removes the key.</summary>
        bool Set(string key, object value)
        {
            lock (_memory)
            {
                var path = Path;
                var values = Read(path);
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = JToken.FromObject(value);
                if (!string.IsNullOrEmpty(path))
                    Device.WriteFile(path, values.ToString());
            }
            return true;
        }
    }
}
