// Stand-in for package Plugin.Settings (Xam.Plugins.Settings): entry point of the settings store.
using System;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        private static readonly Lazy<ISettings> implementation = new Lazy<ISettings>(() => new SettingsImplementation());

        /// <summary>
        /// Folder of the settings files; the device sets it to its data folder. Defaults to the
        /// user's local application data folder.
        /// </summary>
        public static string BasePath { get; set; }

        public static ISettings Current => implementation.Value;
    }
}
