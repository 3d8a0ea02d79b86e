/*
 * Two directions a bubble can take: right or left.
 */
namespace WelvaDex.Core.UI.Controls
{
    public enum BubbleDirection
    {
        right,
        left
    }
}
