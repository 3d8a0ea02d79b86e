// Stand-in for package CarouselView.FormsPlugin: the direction the carousel's pages follow each other.
namespace CarouselView.FormsPlugin.Abstractions
{
    public enum CarouselViewOrientation
    {
        Horizontal
    }
}
