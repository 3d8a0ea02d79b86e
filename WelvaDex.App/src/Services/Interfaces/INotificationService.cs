using WelvaDex.Core.Utils.Notifications;
using WelvaDex.Core.Utils.Notifications.Data;
using WelvaDex.Data.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelvaDex.App.Services.Interfaces
{
    /// <summary>
    /// Notification operations, from listing and read-state changes to propagating and executing
    /// notification actions.
    /// </summary>
    public interface INotificationService : IServiceBase
    {
        /// <summary>
        /// Delete a notification
        /// </summary>
        /// <param name="id">Notification identifier</param>
        /// <returns>Return a task</returns>
        Task DeleteNotificationAsync(long id);

        /// <summary>
        /// Delete all notifications
        /// </summary>
        Task DeleteAllNotificationsAsync();

        /// <summary>
        /// Return all notifications
        /// </summary>
        /// <param name="refreshList">To refresh the cache</param>
        /// <returns>Return a list of notifications</returns>
        Task<IEnumerable<Notification>> GetAllNotificationsAsync(bool refreshList = false);

        /// <summary>
        /// Return all notifications received from date
        /// </summary>
        /// <param name="date">Date filter</param>
        Task<IEnumerable<Notification>> GetNotificationsFromAsync(DateTime date);

        /// <summary>
        /// Return true if has new notification received since a date
        /// </summary>
        /// <param name="date">Date filter</param>
        /// <returns>Return true if has new notification received since a date</returns>
        Task<bool> HasNewNotificationSinceAsync(DateTime date);

        /// <summary>
        /// Modify notification state
        /// </summary>
        /// <param name="id">Notification identifier</param>
        /// <returns>Return the modifed notification</returns>
        Task<Notification> SetNotificationReadAsync(long id);

        /// <summary>
        /// Set as read notifications
        /// </summary>
        /// <param name="ids">Ids of notification</param>
        /// <returns>Return a list of modified notification</returns>
        Task<IEnumerable<Notification>> SetNotificationsReadAsync(IEnumerable<long> ids);

        /// <summary>
        /// Read all notifications
        /// </summary>
        /// <returns>Return a task</returns>
        Task ReadAll();

        /// <summary>
        /// Set all notification to read of a topic
        /// </summary>
        /// <param name="topicId">Topic identifier</param>
        /// <returns>Return a task</returns>
        Task SetAllReadForTopic(long topicId);

        /// <summary>
        /// Number of unread notifications
        /// </summary>
        /// <returns>Return number of unread notifications</returns>
        Task<int> GetUnreadNotificationCountAsync();

        /// <summary>
        /// Propagate messages from a notification
        /// </summary>
        /// <param name="notification">Notification</param>
        void PropagateMessagesFromNotification(NotificationBase notification);

        /// <summary>
        /// Propagate messages from notification data
        /// </summary>
        /// <param name="notificationData">Notification data</param>
        void PropagateMessagesFromNotification(TalsaVexData notificationData);

        /// <summary>
        /// Executes the notification action
        /// </summary>
        /// <param name="notification">Notification</param>
        Task ExecuteActionAsync(NotificationBase notification);

        /// <summary>
        /// Executes the notification data action
        /// </summary>
        /// <param name="notificationData">Notification data</param>
        Task ExecuteActionAsync(TalsaVexData notificationData);
    }
}
