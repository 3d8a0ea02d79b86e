/*
 * Data holder pairing a fetched TimelinePage with its title, subscriber flag and page number.
 */
using WelvaDex.Data.Models;

namespace WelvaDex.App.ViewModels.Timeline
{
    public class TimelinePageViewModel : ViewModelBase
    {
        public string Title { get; set; }

        public TimelinePage Page { get; set; }

        public bool IsSuscriber { get; set; }

        public int PageNumber { get; set; }
    }
}
