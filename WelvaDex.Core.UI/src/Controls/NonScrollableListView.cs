/*
 * A ListView that always uses the RecycleElement caching strategy.
 */
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Controls
{
    public class NonScrollableListView : ListView
    {
        public NonScrollableListView() : base(ListViewCachingStrategy.RecycleElement) { }
    }
}
