// Stand-in for package Plugin.Settings (Xam.Plugins.Settings): settings kept as a JSON object per file.
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    /// <summary>
    /// Each settings file is "fileName.json" (default "Settings.json") in CrossSettings.BasePath,
    /// read on every access and rewritten on every change.
    /// </summary>
    public class SettingsImplementation : ISettings
    {
        private const string DEFAULT_FILE_NAME = "Settings";

        private static readonly object fileLock = new object();

        /// <summary>
        /// Called by OpenAppSettings; the device sets it. Without it no settings screen opens.
        /// </summary>
        public Func<bool> OpenAppSettingsHandler { get; set; }

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
            => GetValue(key, defaultValue, fileName);

        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null)
            => GetValue(key, defaultValue, fileName);

        public bool AddOrUpdateValue(string key, string value, string fileName = null)
            => SetValue(key, value, fileName);

        public bool AddOrUpdateValue(string key, bool value, string fileName = null)
            => SetValue(key, value, fileName);

        public void Remove(string key, string fileName = null)
        {
            lock (fileLock)
            {
                var values = Load(fileName);
                if (values.Remove(key))
                    Save(values, fileName);
            }
        }

        public void Clear(string fileName = null)
        {
            lock (fileLock)
            {
                Save(new JObject(), fileName);
            }
        }

        /// <summary>
        /// Unlike the plugin, which opens the platform's settings page for the app itself, this
        /// stub opens nothing on its own and leaves that to the handler.
        /// </summary>
        public bool OpenAppSettings()
            => OpenAppSettingsHandler?.Invoke() ?? false;

        private T GetValue<T>(string key, T defaultValue, string fileName)
        {
            lock (fileLock)
            {
                var token = Load(fileName)[key];
                if (token == null || token.Type == JTokenType.Null)
                    return defaultValue;

                return token.ToObject<T>();
            }
        }

        private bool SetValue<T>(string key, T value, string fileName)
        {
            lock (fileLock)
            {
                var values = Load(fileName);
                var token = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                if (JToken.DeepEquals(values[key], token))
                    return false;

                values[key] = token;
                Save(values, fileName);
                return true;
            }
        }

        private static string GetFilePath(string fileName)
        {
            var folder = CrossSettings.BasePath;
            if (string.IsNullOrWhiteSpace(folder))
                folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

            return Path.Combine(folder, (string.IsNullOrWhiteSpace(fileName) ? DEFAULT_FILE_NAME : fileName) + ".json");
        }

        /// <summary>
        /// The plugin keeps values in the platform's own preference store (SharedPreferences on
        /// Android, NSUserDefaults on iOS). This stub reads a JSON file instead, and a file that
        /// does not exist reads as an empty object.
        /// </summary>
        private static JObject Load(string fileName)
        {
            var path = GetFilePath(fileName);
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        private static void Save(JObject values, string fileName)
        {
            var path = GetFilePath(fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            // Written aside first, so a stop in the middle never leaves half a file.
            var temporaryPath = path + ".tmp";
            File.WriteAllText(temporaryPath, values.ToString());
            if (File.Exists(path))
                File.Replace(temporaryPath, path, null);
            else
                File.Move(temporaryPath, path);
        }
    }
}
