/*
 * Static front over the cross-platform settings store for push identifiers, service endpoints and
 * stored credentials. Each endpoint getter returns a built-in default until a value is written
 * under its key, and written overrides persist across launches. Credentials are kept serialized,
 * and assigning null removes them. It also exposes a combined App Center secret string, a contacts
 * permission check and a reset of the whole store.
 */
using System.Threading.Tasks;
using WelvaDex.Core.History;
using Plugin.Settings;
using Xamarin.Forms;

namespace WelvaDex.Core
{
    public static class Settings
    {
        private const string DEFAULT_URL = "https://api.service.example/api/";
        public const string AUTH_ENDPOINT_DEFAULT = "https://auth.service.example";
        public const string WSS_ENDPOINT_DEFAULT = "wss://api.service.example";

        /// <summary>
        /// nameof makes each key equal to its constant's own name, so renaming a constant changes
        /// the stored key and leaves values saved under the old name unread.
        /// </summary>
        private const string ENDPOINT_SETTINGS_KEY = nameof(ENDPOINT_SETTINGS_KEY);
        private const string AUTH_ENDPOINT_SETTINGS_KEY = nameof(AUTH_ENDPOINT_SETTINGS_KEY);
        private const string WSS_ENDPOINT_SETTINGS_KEY = nameof(WSS_ENDPOINT_SETTINGS_KEY);
        private const string SPEECH_ENDPOINT_SETTINGS_KEY = nameof(SPEECH_ENDPOINT_SETTINGS_KEY);
        private const string FORUM_ENDPOINT_SETTINGS_KEY = nameof(FORUM_ENDPOINT_SETTINGS_KEY);

        private static Plugin.Settings.Abstractions.ISettings AppSettings => CrossSettings.Current;

        public static string DevicePushToken
        {
            // An empty string, not null, means no push token has been stored.
            get => AppSettings.GetValueOrDefault("PushDeviceToken", string.Empty);
            set => AppSettings.AddOrUpdateValue("PushDeviceToken", value);
        }

        public static string AzureRegistrationId
        {
            // Same store and empty-string default as DevicePushToken, under its own key.
            get => AppSettings.GetValueOrDefault("AzurPushRegistrationId", string.Empty);
            set => AppSettings.AddOrUpdateValue("AzurPushRegistrationId", value);
        }

        public static string APIServiceEndpoint
        {
            get => AppSettings.GetValueOrDefault(ENDPOINT_SETTINGS_KEY, DEFAULT_URL);
            set => AppSettings.AddOrUpdateValue(ENDPOINT_SETTINGS_KEY, value);
        }

        public static string AuthServiceEndpoint
        {
            get => AppSettings.GetValueOrDefault(AUTH_ENDPOINT_SETTINGS_KEY, AUTH_ENDPOINT_DEFAULT);
            set => AppSettings.AddOrUpdateValue(AUTH_ENDPOINT_SETTINGS_KEY, value);
        }

        public static string WSSServiceEndpoint
        {
            get => AppSettings.GetValueOrDefault(WSS_ENDPOINT_SETTINGS_KEY, "wss://api.chat-service.example/ws/");
            set => AppSettings.AddOrUpdateValue(WSS_ENDPOINT_SETTINGS_KEY, value);
        }

        /// <summary>
        /// CognitiveServiceSpeechMetadataProvider appends its recognition path to this value and
        /// derives the origin by swapping ws schemes for http ones. A trailing slash here would
        /// produce a double slash in the socket URL.
        /// </summary>
        public static string SpeechServiceEndpoint
        {
            get => AppSettings.GetValueOrDefault(SPEECH_ENDPOINT_SETTINGS_KEY, "wss://speech.platform.bing.com");
            set => AppSettings.AddOrUpdateValue(SPEECH_ENDPOINT_SETTINGS_KEY, value);
        }

        public static string ForumServiceEndpoint
        {
            get => AppSettings.GetValueOrDefault(FORUM_ENDPOINT_SETTINGS_KEY, "https://community.example/");
            set => AppSettings.AddOrUpdateValue(FORUM_ENDPOINT_SETTINGS_KEY, value);
        }

        /// <summary>
        /// The getter unserializes whatever is stored, or an empty string when nothing is. Setting
        /// null deletes the key; any other value is written in its secured serialized form. The
        /// setter is internal, so only this assembly can change stored credentials.
        /// </summary>
        public static StoredCredentials CredentialsCache
        {
            get => StoredCredentials.Unserialize(AppSettings.GetValueOrDefault("storedCredentials", string.Empty));
            internal set
            {
                if (value == null)
                {
                    AppSettings.Remove("storedCredentials");
                    return;
                }

                AppSettings.AddOrUpdateValue("storedCredentials", value.SerializeAndSecure());
            }
        }

        public static void OpenSystemAppSettings()
        {
            CrossSettings.Current.OpenAppSettings();
        }

        public static class AppCenter
        {
            private const string IOS_APP_SECRET = "YOUR_IOS_APP_SECRET";
            private const string ANDROID_APP_SECRET = "YOUR_ANDROID_APP_SECRET";

            /// <summary>
            /// Joins both platform secrets into one string of the form ios=…;android=….
            /// </summary>
            public static string Secrets
                => $"ios={IOS_APP_SECRET};android={ANDROID_APP_SECRET}";
        }

        public async static Task<bool> HasAllowContacts()
            => await CheckPermission(Plugin.Permissions.Abstractions.Permission.Contacts);

        /// <summary>
        /// Returns false when the permissions plugin is unsupported on the platform. Otherwise it
        /// returns true only when the status is Granted; any other status reads false.
        /// </summary>
        private async static Task<bool> CheckPermission(Plugin.Permissions.Abstractions.Permission permission)
        {
            var hasPermission = Plugin.Permissions.CrossPermissions.IsSupported;
            if (hasPermission)
            {
                var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(permission);
                hasPermission &= status == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
            }

            return hasPermission;
        }

        /// <summary>
        /// Wipes every key in the store, including push ids, endpoint overrides, credentials and
        /// the first-launch flag that Application keeps there.
        /// </summary>
        public static void ClearAll()
        {
            AppSettings.Clear();
        }
    }
}
