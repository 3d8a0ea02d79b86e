/*
 * Keeps an avatar as a base64 string plus a border color, and resolves it to an NGraphics image
 * with an embedded default picture as fallback. Changing either bindable property invalidates the
 * view. GetAvatarStream decodes the string through an IBase64ImageTranslator obtained from
 * DependencyService. For a blank string, or any exception while decoding, it loads the default
 * image through GetEmbeddedResource.
 */
using NControl.Abstractions;
using NGraphics;
using System.Reflection;
using System.IO;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace WelvaDex.Core.UI.Controls
{
    public class BubbleAvatar : NControlView
    {
        private const string PHYLACTERY_SVG_PATH = "WelvaDex.Core.UI.Assets.Phylactere";
        private const string AVATAR_EMPTY = "WelvaDex.Core.UI.Assets.DefaultUser";

        #region Binding Properties

        /// <summary>
        /// The callback converts the incoming value to a string, turning null into empty, and
        /// passes it through the setter so the view redraws.
        /// </summary>
        public static BindableProperty Base64ImageProperty = BindableProperty.Create(
            propertyName: "Base64Image",
            returnType: typeof(string),
            declaringType: typeof(BubbleAvatar),
            defaultValue: string.Empty,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as BubbleAvatar).Base64Image = newValue?.ToString() ?? string.Empty;
            });

        public static BindableProperty BorderColorProperty = BindableProperty.Create(
            propertyName: "BorderColor",
            returnType: typeof(Color),
            declaringType: typeof(BubbleAvatar),
            defaultValue: Color.White,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as BubbleAvatar).BorderColor = (Color)newValue;
            });

        #endregion

        #region Bindable values 

        public string Base64Image
        {
            get { return this.GetValue(Base64ImageProperty)?.ToString() ?? string.Empty; }
            set
            {
                this.SetValue(Base64ImageProperty, value);
                this.Invalidate();
            }
        }

        public Color BorderColor
        {
            get { return (Color)this.GetValue(BorderColorProperty); }
            set 
            { 
                this.SetValue(BorderColorProperty, value);
                this.Invalidate();
            }
        }

        #endregion

        /// <summary>
        /// Returns null for a null, empty or whitespace name without touching the assembly.
        /// Otherwise it returns the named manifest stream from the assembly holding BubbleAvatar,
        /// which is null when no such resource exists.
        /// </summary>
        public Stream GetEmbeddedResource(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
                return null;

            Assembly assembly = typeof(BubbleAvatar).GetTypeInfo().Assembly;

            return assembly.GetManifestResourceStream(resource);
        }

        private IImage GetAvatarStream()
        {
            if (string.IsNullOrWhiteSpace(this.Base64Image))
                return this.Platform.LoadImage(this.GetEmbeddedResource(AVATAR_EMPTY));
            else
            {
                // Any failure in this call, including a missing translator registration or an
                // undecodable string, falls back to the default avatar instead of propagating.
                try
                {
                    return DependencyService.Get<IBase64ImageTranslator>().GetAvatarFromBase64string(Base64Image);
                }
                catch
                {
                    return this.Platform.LoadImage(this.GetEmbeddedResource(AVATAR_EMPTY));
                }
            }
        }
    }
}
