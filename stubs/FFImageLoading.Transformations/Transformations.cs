// Stand-in for package Xamarin.FFImageLoading.Transformations: the settings of each transformation, applied by the image view's renderer.
using System;
using System.Globalization;
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    /// <summary>
    /// Crops the image to a circle, with a ring of BorderSize in BorderHexColor.
    /// </summary>
    public class CircleTransformation : ITransformation
    {
        public double BorderSize { get; set; }
        public string BorderHexColor { get; set; }

        public string Key => string.Format(CultureInfo.InvariantCulture,
            "CircleTransformation,borderSize={0},borderHexColor={1}", BorderSize, BorderHexColor);
    }

    [Flags]
    public enum CornerTransformType
    {
        TopLeftRounded = 1,
        TopRightRounded = 2,
        BottomLeftRounded = 4,
        BottomRightRounded = 8,
        AllRounded = TopLeftRounded | TopRightRounded | BottomLeftRounded | BottomRightRounded
    }

    /// <summary>
    /// Rounds the corners named by CornersTransformType, each with its own size.
    /// </summary>
    public class CornersTransformation : ITransformation
    {
        public double TopLeftCornerSize { get; set; }
        public double TopRightCornerSize { get; set; }
        public double BottomLeftCornerSize { get; set; }
        public double BottomRightCornerSize { get; set; }
        public CornerTransformType CornersTransformType { get; set; } = CornerTransformType.AllRounded;

        public string Key => string.Format(CultureInfo.InvariantCulture,
            "CornersTransformation,type={0},topLeft={1},topRight={2},bottomLeft={3},bottomRight={4}",
            CornersTransformType, TopLeftCornerSize, TopRightCornerSize, BottomLeftCornerSize, BottomRightCornerSize);
    }

    /// <summary>
    /// Blurs the image over Radius pixels.
    /// </summary>
    public class BlurredTransformation : ITransformation
    {
        public double Radius { get; set; } = 20;

        public string Key => string.Format(CultureInfo.InvariantCulture, "BlurredTransformation,radius={0}", Radius);
    }
}
