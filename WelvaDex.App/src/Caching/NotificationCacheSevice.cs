/*
 * Keeps the user's notifications as one list under a single key with a 12-hour expiry. Every
 * change reads the list, alters or filters it and saves it again through SaveNotifications.
 * SaveNotifications calls ToList, so callers can pass deferred LINQ queries and any side effects
 * inside them run at save time. The topic methods use TalsaVexData.FromSerializedValue on each
 * notification's Data to link it to a topic id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelvaDex.App.Caching.Interfaces;
using WelvaDex.Core.Utils.Notifications.Data;
using WelvaDex.Data.Models;

namespace WelvaDex.App.Caching
{
    public class NotificationCacheSevice : CacheBaseService, INotificationService
    {
        private const string USER_NOTIFICATIONS = "user.notifications";

        public IEnumerable<Notification> GetNotifications()
        {
            return Cache.Get<IEnumerable<Notification>>(USER_NOTIFICATIONS) ?? 
                new List<Notification>();
        }

        public void SaveNotifications(IEnumerable<Notification> notifications)
        {
            // The ToList materializes deferred queries, so the cache always receives a concrete
            // list, and each save restarts the 12-hour expiry.
            Cache.Add(USER_NOTIFICATIONS, notifications.ToList(), TimeSpan.FromHours(12));
        }

        /// <summary>
        /// New items are appended without removing duplicates, and the merged list is stored newest
        /// first by CreationDate.
        /// </summary>
        public void AddNotificationRange(IEnumerable<Notification> notifications)
        {
            var stored = GetNotifications().ToList();
            stored.AddRange(notifications);
            
            SaveNotifications(stored.OrderByDescending(n => n.CreationDate));
        }
        
        /// <summary>
        /// Every notification with a matching id is marked read; an unknown id still writes the
        /// list back unchanged.
        /// </summary>
        public void SetNotificationRead(long notificationId)
        {
            var notifications = GetNotifications();
            foreach (var notification in notifications)
            {
                if(notification.Id == notificationId)
                    notification.Read = true;
            }
            SaveNotifications(notifications);
        }

        /// <summary>
        /// An iterator: nothing is marked or saved until the caller enumerates the result. Only
        /// unread notifications whose data resolves to this topic are marked and yielded, and
        /// SaveNotifications runs only after enumeration reaches the end.
        /// </summary>
        public IEnumerable<long> SetNotificationsReadForTopicId(long topicId)
        {
            var notifications = GetNotifications();
            foreach (var notification in notifications)
            {
                if (notification.Read)
                    continue;
                
                // Notifications whose data yields null are skipped and stay unread.
                var data = TalsaVexData.FromSerializedValue(notification.Data);
                if(data != null && data.TopicId == topicId)
                {
                    notification.Read = true;
                    yield return notification.Id;
                }
            }
            SaveNotifications(notifications);
        }
        
        /// <summary>
        /// Lazy and read-only; yields the ids of unread notifications for the topic without
        /// changing the cache.
        /// </summary>
        public IEnumerable<long> GetNotificationIdsForTopicId(long topicId)
        {
            var notifications = GetNotifications();
            foreach (var notification in notifications)
            {
                if (notification.Read)
                    continue;
                
                var data = TalsaVexData.FromSerializedValue(notification.Data);
                if(data != null && data.TopicId == topicId)
                    yield return notification.Id;
            }
        }

        public void SetAllNotificationsRead()
        {
            // Read is set inside the Select, which only runs when SaveNotifications calls ToList.
            SaveNotifications(GetNotifications().Select(n =>
            {
                n.Read = true;
                return n;
            }));
        }

        public void DeleteNotification(long id)
        {
            // Removes every entry with that id; an unknown id just saves the same list again.
            SaveNotifications(GetNotifications().Where(x => x.Id != id));
        }

        public bool IsAllNotificationsRead()
        {
            // Returns true when no notifications are cached, because All is true over an empty
            // sequence.
            return GetNotifications().All(n => n.Read);
        }

        public void EmptyNotifications()
        {
            Cache.Empty(USER_NOTIFICATIONS);
        }

        public void SetNotificationsReadForIds(IEnumerable<long> notificationIds)
        {
            // Membership is checked once per stored notification during the save's ToList, so a
            // deferred notificationIds sequence is enumerated again for each one.
            var notifications = GetNotifications().Select(n =>
            {
                if (notificationIds.Contains(n.Id))
                    n.Read = true;
                return n;
            });
            
            SaveNotifications(notifications);
        }

        public override void Clear()
        {
            Cache.Empty(USER_NOTIFICATIONS);
        }
    }
}
