/*
 * Marks the end of a loaded page as a request for the following page number. It is dated at the
 * page's oldest row, so it sorts after all of them.
 */
using WelvaDex.Data.Models;
using System.Linq;

namespace WelvaDex.App.ViewModels.Timeline
{
    public class NextPageTimelineEntryViewModel : TimelineEntryViewModel
    {
        public int PageNumber { get; private set; }

        public NextPageTimelineEntryViewModel(TimelinePage currentPage, int pageNumber)
        {
            PageNumber = pageNumber + 1;

            Timestamp = currentPage.Rows.Min(r => r.ObjectDate);
        }
    }
}
