/*
 * Declares a separate Entry type with no added state or behavior.
 */
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Controls
{
    public class EntryNoBorder : Entry
    {
        public EntryNoBorder()
        {
        }
    }
}
