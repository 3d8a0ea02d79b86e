/*
 * Shared by Message and TopicEvent: each timeline entry carries an ObjectDate.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace WelvaDex.Data.Models
{
    public interface ITimelineObject
    {
        DateTime ObjectDate { get; set; }
    }
}
