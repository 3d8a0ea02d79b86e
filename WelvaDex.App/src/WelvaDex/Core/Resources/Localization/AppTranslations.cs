using WelvaDex.Core.Translate;

namespace WelvaDex.Core.Resources.Localization
{
    /// <summary>
    /// Translated texts the code reads by name; each is looked up again on every read, in the
    /// current culture.
    /// </summary>
    public static class AppTranslations
    {
        public static string PENDING_USER_DISPLAY_NAME => TranslateExtension.GetLocalizedValue(nameof(PENDING_USER_DISPLAY_NAME), Area.user);
        public static string THX_FEEDBACK => TranslateExtension.GetLocalizedValue(nameof(THX_FEEDBACK), Area.profile);
        public static string TALKLINE_ERROR_MESSAGE => TranslateExtension.GetLocalizedValue(nameof(TALKLINE_ERROR_MESSAGE), Area.talkline);
    }
}
