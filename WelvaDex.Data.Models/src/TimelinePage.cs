/*
 * Holds timeline rows of mixed types; reading Rows from JSON needs a converter for
 * ITimelineObject, because an interface cannot be created directly.
 */
using System.Collections.Generic;

namespace WelvaDex.Data.Models
{
    public class TimelinePage : IModelBase
    {
        public bool HasPrevious { get; set; }
        public IEnumerable<ITimelineObject> Rows { get; set; }
    }

    public enum TimelineRowKind
    {
        none = 0,
        topicEvent = 1,
        contibution = 2        
    }
}
