/*
 * Draws an SVG that is embedded as a manifest resource in this class's own assembly, recoloured
 * with one solid brush. Setting Resource, Assembly or Color calls Invalidate, which leads to Draw
 * running again. Draw builds the name Assembly + "." + Resource and checks it against the
 * manifest. It then parses the stream with SvgReader, paints every element with the Color brush,
 * and sizes the graphic to the view's Width and Height before drawing. Command replaces the view's
 * gesture recognizers with a single-tap recognizer bound to that command.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using NControl.Abstractions;
using NGraphics;
using Xamarin.Forms;
using Rect = NGraphics.Rect;

namespace WelvaDex.Core.UI.Controls
{
    public class SVGEmbeddedResource : NControlView
    {
        /// <summary>
        /// The default prefix for resource names. The full name is Assembly + "." + Resource, so
        /// "WelvaDex.Core.UI.Assets" with "star.svg" looks up "WelvaDex.Core.UI.Assets.star.svg".
        /// </summary>
        private const string BASE_ASSEMBLY = "WelvaDex.Core.UI.Assets";
        /// <summary>
        /// Each change callback passes the new value to the matching CLR setter, so a value set
        /// through a binding also reaches Invalidate or the gesture-recognizer setup.
        /// </summary>
        public static BindableProperty ResourceProperty = BindableProperty.Create("Resource", typeof(string), typeof(SVGEmbeddedResource), ""
            , BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as SVGEmbeddedResource).Resource = newValue.ToString();
            });
        public static BindableProperty AssemblyProperty = BindableProperty.Create("Assembly", typeof(string), typeof(SVGEmbeddedResource), BASE_ASSEMBLY
            , BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as SVGEmbeddedResource).Assembly = newValue.ToString();
            });
        /// <summary>
        /// Stored as a string and parsed by NGraphics.Color inside Draw; the default "#FFFFFF"
        /// paints the icon white.
        /// </summary>
        public static BindableProperty ColorProperty = BindableProperty.Create("Color", typeof(string), typeof(SVGEmbeddedResource), "#FFFFFF"
            , BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as SVGEmbeddedResource).Color = newValue.ToString();
            });
        public static BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(Command), typeof(SVGEmbeddedResource), null
            , BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as SVGEmbeddedResource).Command = newValue as Command;
            });

        public string Resource
        {
            get { return (string)GetValue(ResourceProperty); }
            set
            {
                SetValue(ResourceProperty, value);
                Invalidate();
            }
        }

        public string Assembly
        {
            get { return (string)GetValue(AssemblyProperty); }
            set
            {
                SetValue(AssemblyProperty, value);
                Invalidate();
            }
        }

        public string Color
        {
            get { return GetValue(ColorProperty).ToString(); }
            set
            {
                SetValue(ColorProperty, value);
                Invalidate();
            }
        }

        /// <summary>
        /// Hides any inherited Command member with its own bindable property.
        /// </summary>
        public new Command Command
        {
            get { return GetValue(CommandProperty) as Command; }
            set
            {
                SetValue(CommandProperty, value);
                // Clears every gesture recognizer on the view, not only one added here, so other
                // recognizers attached earlier are lost.
                GestureRecognizers.Clear();
                GestureRecognizers.Add(new TapGestureRecognizer() { Command = value, NumberOfTapsRequired = 1 });
            }
        }
        /// <summary>
        /// Recurses into groups first and then sets the group's own brush too, so every node in the
        /// tree ends up with the same brush.
        /// </summary>
        private void ChangeColor(NGraphics.Element element, NGraphics.Brush brush)
        {
            if (element is Group)
            {
                foreach (var childen in (element as Group).Children)
                {
                    ChangeColor(childen, brush);
                }
            }
            element.Brush = brush;

        }
        public override void Draw(ICanvas canvas, Rect rect)
        {
            base.Draw(canvas, rect);
            // Resource defaults to "", so nothing is drawn until a resource name is set.
            if (string.IsNullOrEmpty(Resource)) return;
            var brush = new SolidBrush(new NGraphics.Color(Color));
            // Throws if the built name is not in the manifest, so a wrong Resource or Assembly
            // makes Draw throw instead of drawing nothing.
            string name = GetGoodResourceName();
            // The using block disposes the resource stream after parsing and drawing.
            using (var s = GetEmbbededIcon(name))
            {
                if (s == null) return;
                var reader = new SvgReader(new StreamReader(s), 160);
                foreach (var child in reader.Graphic.Children)
                {
                    ChangeColor(child, brush);
                }
                // The graphic's size is overwritten with the view's current Height and Width just
                // before drawing.
                reader.Graphic.Size.Height = Height;
                reader.Graphic.Size.Width = Width;
                reader.Graphic.Draw(canvas);
            }
        }
        private string GetGoodResourceName()
        {
            // Always reads the manifest of the assembly that contains SVGEmbeddedResource; the
            // Assembly property supplies only the name prefix, not which assembly is searched.
            var resourceNames = typeof(SVGEmbeddedResource)
                .GetTypeInfo()
                .Assembly
                .GetManifestResourceNames();
            var fullname = Assembly + "." + Resource;

            if (resourceNames.Contains(fullname))
            {
                return fullname;
            }
            throw new Exception($"Unable to find SVG resource '{fullname}'");
        }

        private Stream GetEmbbededIcon(string path)
        {
            return typeof(SVGEmbeddedResource)
                .GetTypeInfo()
                .Assembly
                .GetManifestResourceStream(path);
        }
    }
}
