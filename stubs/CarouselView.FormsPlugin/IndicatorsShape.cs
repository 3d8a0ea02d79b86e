// Stand-in for package CarouselView.FormsPlugin: the shape of the carousel's page dots.
namespace CarouselView.FormsPlugin.Abstractions
{
    public enum IndicatorsShape
    {
        Circle
    }
}
