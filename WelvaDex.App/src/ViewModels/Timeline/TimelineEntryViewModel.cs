/*
 * Holds what every timeline row shares, an author and a timestamp with its short time text, and
 * turns a TimelinePage into the flat list of rows the timeline shows. Rows are grouped by local
 * calendar day, newest first. Each group starts with a day header unless existingElements already
 * has one for that day, and a next-page entry closes the list when the page has older content.
 */
using WelvaDex.Core;
using WelvaDex.Data.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WelvaDex.App.ViewModels.Timeline
{
    public abstract class TimelineEntryViewModel : ViewModelBase
    {
        UserViewModel _author;

        DateTime _timestamp;

        string _time;

        public UserViewModel Author
        {
            get
            {
                return _author;
            }
            set
            {
                SetProperty(ref _author, value);
            }
        }

        public DateTime Timestamp
        {
            get
            {
                return _timestamp;
            }
            set
            {
                // Passed to SetProperty as a callback that recomputes Time with the culture's
                // short time pattern, for example 14:05 under a 24-hour culture.
                SetProperty(ref _timestamp, value, () => Time = Timestamp.ToString("t"));
            }
        }

        public string Time
        {
            get
            {
                return _time;
            }
            private set
            {
                SetProperty(ref _time, value);
            }
        }

        public bool IsCurrentUser
        {
            get 
            {
                // Compares the author's KeeperToken with the signed-in user's Sub, so Author must
                // be set before this is read.
                return Author.KeeperToken == Application.Current?.Session?.User.Sub;
            }
        }

        internal static ObservableCollection<TimelineEntryViewModel> FromTimelinePage(TimelinePage page, int pageNumber, IEnumerable<TimelineEntryViewModel> existingElements = null)
        {
            ObservableCollection<TimelineEntryViewModel> res = new ObservableCollection<TimelineEntryViewModel>();

            if (page == null || page.Rows == null)
            {
                return res;
            }

            // Sorting newest first before grouping keeps the day groups in descending order,
            // because GroupBy keeps the order in which each key first appears.
            foreach (var date in page.Rows.OrderByDescending(v => v.ObjectDate).GroupBy(v => v.ObjectDate.ToLocalTime().Date))
            {
                // Only GroupHeaderViewModel entries are checked, by their Timestamp against the
                // day, so a day that spans two pages gets a single header.
                if (existingElements == null || !existingElements.Any(b => {
                                                                    if (b.GetType() == typeof(GroupHeaderViewModel))
                                                                    {
                                                                        return b.Timestamp == date.Key.ToLocalTime().Date;
                                                                    }
                                                                    return false;
                                                                    }))
                {
                    res.Add(new GroupHeaderViewModel { Timestamp = date.Key.ToLocalTime().Date });
                }

                foreach (var o in date.OrderByDescending(d => d.ObjectDate.ToLocalTime().TimeOfDay))
                {
                    if (o is TopicEvent)
                    {
                        res.Add(LogViewModel.FromTopicEvent(o as TopicEvent));
                    }
                    else if (o is Message)
                    {
                        MessageViewModel msg = new MessageViewModel();
                        msg.InitFromModel(o as Message);

                        // A Message that leaves MessageId at 0 is not added.
                        if(msg.MessageId != 0)
                            res.Add(msg);
                    }
                }
            }

            // A next-page entry goes last, carrying the following page number.
            if (page.HasPrevious)
            {
                res.Add(new NextPageTimelineEntryViewModel(page, pageNumber));
            }

            return res;
        }
    }
}
