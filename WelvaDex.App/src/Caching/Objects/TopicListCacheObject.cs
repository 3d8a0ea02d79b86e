/*
 * A group's cached topic list, told apart from the group's other list by ShowAll.
 */
namespace WelvaDex.App.Caching.Objects
{
    public class TopicListCacheObject : TopicListCacheBaseObject
    {
        public bool ShowAll { get; set; }
    }
}
