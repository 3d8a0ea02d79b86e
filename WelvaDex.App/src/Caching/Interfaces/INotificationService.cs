/*
 * Declares a notification cache: save or append notifications, read them, delete one, and mark
 * them read singly, by topic, by a list of ids, or all at once. The topic-based calls return the
 * affected notification ids, and IsAllNotificationsRead reports the overall read state.
 */
using System.Collections.Generic;
using WelvaDex.Data.Models;

namespace WelvaDex.App.Caching.Interfaces
{
    public interface INotificationService : ICacheService
    {
        IEnumerable<Notification> GetNotifications();

        void SetNotificationRead(long notificationId);

        IEnumerable<long> SetNotificationsReadForTopicId(long topicId);

        IEnumerable<long> GetNotificationIdsForTopicId(long topicId);

        void SetAllNotificationsRead();

        void SetNotificationsReadForIds(IEnumerable<long> notificationIds);
        
        void DeleteNotification(long id);

        bool IsAllNotificationsRead();

        void EmptyNotifications();

        void SaveNotifications(IEnumerable<Notification> notifications);

        void AddNotificationRange(IEnumerable<Notification> notifications);

    }
}
