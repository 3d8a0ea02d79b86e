/*
 * Stores one timeline page per topic id in a single dictionary under one key. Reads return null
 * for an unknown topic; saves and removals read the whole dictionary, change one entry and write
 * it back with a 7-day expiry that then covers every topic. Clear drops all topics at once.
 */
using System;
using System.Collections.Generic;
using WelvaDex.App.Caching.Interfaces;
using WelvaDex.Data.Models;

namespace WelvaDex.App.Caching
{
    public class TimelineCacheService : CacheBaseService, ITimelineCacheService
    {
        private const string ENTRIES_TOPIC = "app.timelinePages";

        private Dictionary<long, TimelinePage> GetEntries()
        {
            return Cache.Get<Dictionary<long, TimelinePage>>(ENTRIES_TOPIC) ?? new Dictionary<long, TimelinePage>();
        }

        private void commitCache(Dictionary<long, TimelinePage> entries)
        {
            Cache.Add(ENTRIES_TOPIC, entries, TimeSpan.FromDays(7));
        }
        
        public TimelinePage GetTimeline(long topicId)
        {
            var allEntries = GetEntries();

            if (!allEntries.ContainsKey(topicId))
                return null;
            
            return allEntries[topicId];
        }

        /// <summary>
        /// Adds the page for a new topic or replaces the stored page for an existing one; pages are
        /// never merged.
        /// </summary>
        public void SaveTimeline(long topicId, TimelinePage page)
        {
            var entries = GetEntries();
            
            if (!entries.ContainsKey(topicId))
                entries.Add(topicId, page);
            else 
                entries[topicId] = page;
            
            commitCache(entries);
        }

        /// <summary>
        /// Returns early without writing when the topic is not cached, so the expiry of the other
        /// pages is left unchanged.
        /// </summary>
        public void EmptyTimeline(long topicId)
        {
            var allEntries = GetEntries();

            if (!allEntries.ContainsKey(topicId))
                return;

            allEntries.Remove(topicId);
            commitCache(allEntries);
        }

        public override void Clear()
        {
            Cache.Empty(ENTRIES_TOPIC);
        }
    }
}
