/*
 * Picks the text for the running platform, then reads the target property's type through
 * IProvideValueTarget and converts the text to that type.
 */
using System;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.Core.UI.Extensions
{
    /// <summary>
    /// Gives the value set for the running platform, else Default, converted to the type of the
    /// property it is set on.
    /// </summary>
    public class OnPlatformExtension : IMarkupExtension
    {
        public string Android { get; set; }
        public string iOS { get; set; }
        public string Default { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // On Android or iOS an unset value falls back to Default; any other platform uses
            // Default alone.
            var value = Device.RuntimePlatform == Device.Android ? Android ?? Default
                      : Device.RuntimePlatform == Device.iOS ? iOS ?? Default
                      : Default;

            var target = (serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetProperty;
            // The target can be a bindable property or a plain CLR property; when neither is
            // known, string is assumed and the text is returned unchanged.
            var type = (target as BindableProperty)?.ReturnType ?? (target as PropertyInfo)?.PropertyType ?? typeof(string);
            // With no value, value types get their default, such as 0 for int or false for bool,
            // and reference types get null.
            if (value == null)
                return type.GetTypeInfo().IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string) || type == typeof(object))
                return value;

            // A type that carries a TypeConverterAttribute is converted by that converter from
            // invariant text; any other type is parsed by ChangeType with the invariant culture.
            var converter = type.GetTypeInfo().GetCustomAttribute<TypeConverterAttribute>();
            if (converter != null)
                return ((Xamarin.Forms.TypeConverter)Activator.CreateInstance(Type.GetType(converter.ConverterTypeName))).ConvertFromInvariantString(value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
