/*
 * Reads colors from a Xamarin.Forms resource dictionary with a fallback; both shorter overloads
 * forward to the Color-default one, using black or a color parsed from a hex string.
 */
using Xamarin.Forms;

namespace WelvaDex.App
{
    public static class ResourceDictionaryExtension
    {
        public static Color GetColor(this ResourceDictionary resourceDictionary, string key)
        {
            return GetColor(resourceDictionary, key, Color.Black);
        }


        public static Color GetColor(this ResourceDictionary resourceDictionary,string key, string defaultHexColor)
        {

            return GetColor(resourceDictionary, key, Color.FromHex(defaultHexColor));
        }

        public static Color GetColor(this ResourceDictionary resourceDictionary, string key, Color defaultColor)
        {
            if (!resourceDictionary.TryGetValue(key, out object o))
            {
                return defaultColor;
            }
            // A key that exists but holds a non-Color value also falls back to the default.
            if (o is Color color)
            {
                return color;
            }
            return defaultColor;
        }

    }
}
