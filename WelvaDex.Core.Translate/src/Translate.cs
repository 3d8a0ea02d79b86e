using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using WelvaDex.Core.Utils.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#pragma warning disable RECS0036 // Bizarre method call

namespace WelvaDex.Core.Translate
{
    /// <summary>
    /// Markup content sets Key, so a bare string inside the extension becomes the lookup key.
    /// </summary>
    [ContentProperty("Key")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Key { get; set; }

        public Area Area { get; set; }

        public string Format { get; set; }

        /// <summary>
        /// The service provider is not used; the lookup always runs against the current culture at
        /// the moment the markup is evaluated.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return GetLocalizedValue(Key, this.Area, this.Format);
        }

        /// <summary>
        /// Gets a localized value identified by the given key and formatted with the given format
        /// </summary>
        public static string GetLocalizedValue(string key, string format)
        {
            return GetLocalizedValue(key, Area.none, format);
        }
        /// <summary>
        /// Gets a localized value identified by the given key and file we're looking in
        /// </summary>
        public static string GetLocalizedValue(string key, Area area)
        {
            return GetLocalizedValue(key, area, (string)null);
        }
        /// <summary>
        /// Gets a localized value identified by the given key
        /// </summary>
        public static string GetLocalizedValue(string key)
        {
            return GetLocalizedValue(key, Area.none, (string)null);
        }
        /// <summary>
        /// Gets a localized value identified by the given key
        /// </summary>
        public static string GetLocalizedValue(string key, Area area, string format)
        {
            // A null key is rejected here; every other overload reaches this check.
            if (key == null)
                throw new ArgumentNullException("key");

            // Picks the file for the current culture and area. GetTranslationFile may return null
            // when no matching embedded resource exists.
            TranslationFile translationFile = TranslationManager.GetTranslationFile(TranslationManager.GetCurrentCulture(), area);
            string translatedValue = null;
            if (translationFile != null)
            {
                translatedValue = translationFile.GetTranslation(key);
            }
            // This is reached only when no file was found, because GetTranslation already falls
            // back to the key. The caller then sees the key text itself.
            if (translatedValue == null)
            {
                return key;
            }
            // The translation is passed as argument {0}, so format "{0}:" with translation "Name"
            // gives "Name:". A blank or whitespace format returns the translation unchanged.
            if (!string.IsNullOrWhiteSpace(format))
            {
                return string.Format(format, translatedValue);
            }
            return translatedValue;
        }

        /// <summary>
        /// Gets a localized value identified by the given key and format it with the given delegate
        /// </summary>
        public static string GetLocalizedValue(string key, Func<string, string> formatter)
        {
            // The formatter receives either the translation or the key when none is found.
            return formatter.Invoke(GetLocalizedValue(key));
        }

        /// <summary>
        /// Gets a localized value identified by the given key and format it with the given delegate
        /// </summary>
        public static string GetLocalizedValue(string key, Area area, Func<string, string> formatter)
        {
            return formatter.Invoke(GetLocalizedValue(key, area));
        }
    }

    /// <summary>
    /// The JSON uses short property names: "c" for the culture and "e" for the entry list.
    /// </summary>
    public class TranslationFile
    {
        [JsonProperty("c")]
        public string Culture { get; set; }
        [JsonProperty("e")]
        public IEnumerable<TranslationKeyValue> Values { get; set; }

        /// <summary>
        /// Gets the translation of the given key or the key itself
        /// if it could not locate the corresponding value
        /// </summary>
        public string GetTranslation(string key)
        {
            // Keys match case-insensitively, so "Title" finds an entry stored as "title". When
            // keys repeat, the first entry wins. A missing key returns the key itself, never null.
            return Values.FirstOrDefault(t => t.Key.ToLower() == key.ToLower())?.Value ?? key;
        }

        /// <summary>
        /// Reads the contents of the embbeded
        /// resource containing the JSON file for the
        /// translation file we're looking for
        /// </summary>
        public static TranslationFile ReadFromResourceName(string resourceName)
        {
            var asm = typeof(TranslationFile).GetTypeInfo().Assembly;
            // Returns null when the resource is missing or empty, and GetTranslationFile does not
            // cache that null.
            var stream = asm.GetManifestResourceStream(resourceName);

            if (stream == null || stream.Length == 0)
            {
                return null;
            }

            using (var sr = new StreamReader(stream))
            {
                return sr.ReadToEnd().UnserializeObject<TranslationFile>();
            }
        }
    }

    public enum Area
    {
        none,
        menu,
        login,
        groups,
        profile,
        autherror,
        timeline,
        topic,
        talkline,
        walkthrough,
        settings,
        chatroom,
        user
    }

    public interface ILocalize
    {
        /// <summary>
        /// Gets the culture from the running context
        /// </summary>
        /// <returns>The culture from the running context</returns>
        CultureInfo GetPhoneCulture();

        /// <summary>
        /// Sets the culture for the running context
        /// </summary>
        /// <param name="culture">Culture to be set</param>
        void SetLocale(CultureInfo culture);
    }

    public sealed class TranslationManager
    {
        public const string DEFAULT_LANGUAGE = "en-US";
        /// <summary>
        /// With area "login" and culture "pt-BR" this gives "login.pt-BR.values.json", which is then
        /// lowercased. A dot comes before "values".
        /// </summary>
        private const string FORMAT_WITH_CULTURE = "{0}.{1}.values.json";
        private const string FORMAT_WITHOUT_CULTURE = "{0}.values.json";
        /// <summary>
        /// One file per area is cached, whatever its culture. GetTranslationFile decides whether a
        /// cached file still fits.
        /// </summary>
        private static Dictionary<Area, TranslationFile> cache = new Dictionary<Area, TranslationFile>();
        private static CultureInfo currentCulture;

        /// <summary>
        /// Reset file caches
        /// </summary>
        public static void ResetCache()
        {
            cache.Clear();
        }

        /// <summary>
        /// Updates the current translator to use a new culture
        /// </summary>
        /// <param name="code">Localization culture code</param>
        public static void SetLocale(string code)
        {
            // Throws for an unknown culture code before the cache or the platform locale changes.
            currentCulture = new CultureInfo(code);
            // The cache is cleared so that the next lookups load files for the new culture.
            ResetCache();
            DependencyService.Get<ILocalize>().SetLocale(currentCulture);
        }

        /// <summary>
        /// Gets the translation file corresponding to the given culture info
        /// </summary>
        /// <param name="ci">Culture info</param>
        /// <returns>A translation file or null</returns>
        public static TranslationFile GetTranslationFile(CultureInfo ci)
        {
            return GetTranslationFile(ci, Area.none);
        }

        /// <summary>
        /// Gets the translation file corresponding to the given culture info
        /// </summary>
        /// <param name="ci">Culture info</param>
        /// <param name="area">Only resources of this area</param>
        /// <returns>A translation file or null</returns>
        public static TranslationFile GetTranslationFile(CultureInfo ci, Area area)
        {
            if (cache.ContainsKey(area))
            {
                // A cached file is reused when its Culture equals ci.DisplayName, or when its
                // Culture is blank, which means it serves any culture.
                if (cache[area].Culture == ci.DisplayName || string.IsNullOrWhiteSpace(cache[area].Culture))
                {
                    return cache[area];
                }
            }

            // A cached entry that did not match is dropped so that the Add call below cannot throw
            // on a duplicate key.
            if (cache.ContainsKey(area))
            {
                cache.Remove(area);
            }

            // Order matters: the culture-specific name is tried first, then the culture-less
            // fallback.
            var expectedFiles = new List<string>()
            {
                string.Format(FORMAT_WITH_CULTURE, area.ToString().ToLower(), ci.Name),
                string.Format(FORMAT_WITHOUT_CULTURE, area.ToString().ToLower())
            }.Select(t => t.ToLower());

            // All names are lowercased, so they compare against expectedFiles with plain Equals.
            // The full manifest name must equal the expected name exactly.
            var translationResourceNames = IntrospectionExtensions.GetTypeInfo(typeof(TranslationManager)).Assembly
                .GetManifestResourceNames()
                .Where(t => t.EndsWith(".values.json", StringComparison.CurrentCultureIgnoreCase))
                .Select(t => t.ToLower());

            string desiredResource = null;

            foreach (string res in expectedFiles)
            {
                // The assignment keeps the first hit; when neither name matches, desiredResource
                // stays null.
                if (!string.IsNullOrWhiteSpace(desiredResource = translationResourceNames.FirstOrDefault(t => t.Equals(res))))
                {
                    break;
                }
            }

            if (string.IsNullOrWhiteSpace(desiredResource))
            {
                return null;
            }

            var translationFile = TranslationFile.ReadFromResourceName(desiredResource);

            if (translationFile != null)
            {
                cache.Add(area, translationFile);
            }

            return translationFile;
        }

        /// <summary>
        /// Force singleton initiialize
        /// </summary>
        public static void Initialize()
        {
            // The culture is resolved first so that currentCulture is set before it is pushed to
            // the platform.
            GetCurrentCulture();
            DependencyService.Get<ILocalize>().SetLocale(currentCulture);
        }

        /// <summary>
        /// Gets cached culture info
        /// </summary>
        /// <returns>The cached culture info</returns>
        public static CultureInfo GetCurrentCulture()
        {
            if (currentCulture != null)
            {
                return currentCulture;
            }

            // Every successful selection also stores the culture, so later calls return the cached
            // one above.
            Func<string, CultureInfo> select = langCode => currentCulture = new CultureInfo(langCode);
            var phoneCulture = DependencyService.Get<ILocalize>().GetPhoneCulture();
            var cultures = TranslationFileCollection.GetAvailableLanguages();
            // First an exact match on the full name, ignoring case, for example "pt-BR".
            var cultureInfo = cultures.FirstOrDefault(x => x.Code.ToLower() == phoneCulture.Name.ToLower());
            if (cultureInfo != null)
            {
                return select(cultureInfo.Code);
            }

            //Attempt 2nd tier language country selection
            if (phoneCulture.Name.Contains("-"))
            {
                // Then the language part alone, so "pt-BR" can match a code of "pt".
                cultureInfo = cultures.FirstOrDefault(x => x.Code.ToLower() == phoneCulture.Name.Split('-')[0].ToLower());
                if (cultureInfo != null)
                {
                    return select(cultureInfo.Code);
                }
            }

            //Select the system default
            cultureInfo = cultures.FirstOrDefault(t => t.IsDefault);
            // When no entry is marked default, null is returned and nothing is stored, so the next
            // call tries again.
            return cultureInfo == null ? null : select(cultureInfo.Code);
        }
    }
    public class TranslationFileCollection
    {
        private static TranslationFileCollection cache;
        /// <summary>
        /// This resource must exist. A null stream here makes the StreamReader constructor throw.
        /// </summary>
        private const string AVAILABLE_LANGUAGES_FILE = "WelvaDex.Core.Translate.languages.json";

        [JsonProperty("l")]
        public IEnumerable<TranslationFileDescriptor> Languages { get; set; }

        public static IEnumerable<TranslationFileDescriptor> GetAvailableLanguages()
        {
            // The list is loaded once per process; ResetCache does not clear it.
            if (cache != null)
            {
                return cache.Languages;
            }
            Assembly assembly = typeof(TranslationFile).GetTypeInfo().Assembly;
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(AVAILABLE_LANGUAGES_FILE)))
            {
                cache = reader.ReadToEnd().UnserializeObject<TranslationFileCollection>();
            }
            return cache?.Languages;
        }
    }

    public sealed class TranslationKeyValue
    {
        [JsonProperty("k")]
        public string Key { get; set; }

        [JsonProperty("v")]
        public string Value { get; set; }
    }

    public class TranslationFileDescriptor
    {
        [JsonProperty("d")]
        public bool IsDefault { get; set; }

        [JsonProperty("c")]
        public string Code { get; set; }

        [JsonProperty("n")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="TranslationFileDescriptor"/> is current.
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                // Compares culture names without regard to case against the resolved current
                // culture.
                return TranslationManager.GetCurrentCulture().Name.ToLower() == this.Code.ToLower();
            }
        }
    }
}
