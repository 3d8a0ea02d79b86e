// Stand-in for package Rg.Plugins.Popup: the edges a MoveAnimation slides from and to.
namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Top,
        Bottom
    }
}
