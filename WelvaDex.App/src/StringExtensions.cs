/*
 * String helpers for upper-casing the first letter and for localizing text; the shorter
 * InternationalizeString overloads all funnel into the four-argument one, which hands the text to
 * TranslateExtension.
 */
using System;
using WelvaDex.Core.Translate;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelvaDex.App
{
    public static class StringExtensions
    {
        public static string ToUcFirst(this string str)
        {
            // Null, whitespace-only and single-character strings come back unchanged, so "a" stays
            // lowercase, while "dex" becomes "Dex". Only the first character is upper-cased, with
            // the current culture, and the rest is kept as is.
            if (!string.IsNullOrWhiteSpace(str) && (str.Length != 1))
                return $"{str.Substring(0, 1).ToUpper()}{str.Substring(1, str.Length - 1)}";
            return str;
        }

        public static string InternationalizeString(this string text)
        {
            return InternationalizeString(text, Area.none, null);
        }

        public static string InternationalizeString(this string text, Area area)
        {
            return InternationalizeString(text, area, null);
        }

        public static string InternationalizeString(this string text, Func<string, string> formatter)
        {
            return InternationalizeString(text, Area.none, formatter);
        }

        public static string InternationalizeString(this string text, Area area, Func<string, string> formatter)
        {
            // A null formatter selects the lookup without one. Overloads without an area pass
            // Area.none.
            return formatter != null
                        ? TranslateExtension.GetLocalizedValue(text, area, formatter)
                        : TranslateExtension.GetLocalizedValue(text, area);
        }
    }
}
