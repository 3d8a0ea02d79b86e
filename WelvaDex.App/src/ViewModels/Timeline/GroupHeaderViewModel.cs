/*
 * Produces a day header label for the timeline: the translated word for today when the timestamp
 * falls on the current local date, otherwise the timestamp in a translated date format.
 */
using System;
using WelvaDex.Core.Translate;

namespace WelvaDex.App.ViewModels.Timeline
{
    public class GroupHeaderViewModel : TimelineEntryViewModel
    {
        public String DisplayDate
        {
            get
            {
                // Only the date parts are compared, so any time of day today gives the same label.
                if (this.Timestamp.ToLocalTime().Date.Equals(DateTime.Now.ToLocalTime().Date))
                    return "TODAY".InternationalizeString();

                else
                    return this.Timestamp.ToString("DATE_FORMAT_HEADER".InternationalizeString());
            }
        }
    }
}
