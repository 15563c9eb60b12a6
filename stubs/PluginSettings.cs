/*
 * Stand-in for Xam.Plugins.Settings: CrossSettings.Current keeps bool, int and string values in the
 * JSON file that SETTINGS_FILE names (in memory when it names none), so they survive a restart.
 */
using System;
using System.IO;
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

        JObject Read() => string.IsNullOrEmpty(Path) ? _memory : File.Exists(Path) ? JObject.Parse(File.ReadAllText(Path)) : new JObject();

        T Get<T>(string key, T defaultValue)
        {
            lock (_memory)
            {
                var value = Read()[key];
                return value == null ? defaultValue : value.ToObject<T>();
            }
        }

        /// <summary>A null value removes the key.</summary>
        bool Set(string key, object value)
        {
            lock (_memory)
            {
                var values = Read();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = JToken.FromObject(value);
                if (!string.IsNullOrEmpty(Path))
                    File.WriteAllText(Path, values.ToString());
            }
            return true;
        }
    }
}
