/*
 * Enumerates six touch action kinds, from Entered through Cancelled.
 */
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Effects
{
    public enum TouchActionType
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Exited,
        Cancelled
    }
}
