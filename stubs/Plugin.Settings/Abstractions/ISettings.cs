// Stand-in for package Plugin.Settings (Xam.Plugins.Settings): the settings contract the app calls.
namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Values kept per key in a named settings file; fileName null means the app's default file.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);

        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);

        bool AddOrUpdateValue(string key, string value, string fileName = null);

        bool AddOrUpdateValue(string key, bool value, string fileName = null);

        void Remove(string key, string fileName = null);

        void Clear(string fileName = null);

        /// <summary>
        /// Opens the system's settings screen of the app; false when it could not.
        /// </summary>
        bool OpenAppSettings();
    }
}
