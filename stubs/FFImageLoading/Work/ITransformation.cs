// Stand-in for package Xamarin.FFImageLoading: what every image transformation provides.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        /// <summary>
        /// Names the transformation and its settings, so two equal transformations share a key.
        /// </summary>
        string Key { get; }
    }
}
