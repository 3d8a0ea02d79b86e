using System;
using System.Reflection;

namespace WelvaDex.App.Converters
{
    /// <summary>
    /// Names the properties AvatarConverter reads on a view model: its picture (a MediaViewModel)
    /// and the name the generated avatar is drawn from when there is no picture.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class AvatarConverterAttribute : Attribute
    {
        public string PictureProperty { get; }
        public string NameProperty { get; }

        public AvatarConverterAttribute(string pictureProperty, string nameProperty)
        {
            PictureProperty = pictureProperty;
            NameProperty = nameProperty;
        }

        public static AvatarConverterAttribute Get(object viewModel)
            => viewModel?.GetType().GetTypeInfo().GetCustomAttribute<AvatarConverterAttribute>(true);

        public static bool IsValidViewModel(object viewModel) => Get(viewModel) != null;
    }
}
