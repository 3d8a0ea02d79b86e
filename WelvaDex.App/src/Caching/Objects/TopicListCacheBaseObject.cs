/*
 * Holds a cached sequence of topics with their first owners, shared by both list kinds.
 */
using System.Collections.Generic;
using WelvaDex.Data.Models;

namespace WelvaDex.App.Caching.Objects
{
    public class TopicListCacheBaseObject
    {
        public IEnumerable<TopicWithFirstOwner> Topics { get; set; }
    }
}
