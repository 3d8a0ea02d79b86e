using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelvaDex.Data.Models;

namespace WelvaDex.Data.Source
{
    /// <summary>
    /// The current user's notifications.
    /// </summary>
    public interface INotificationService : ISource
    {
        /// <summary>
        /// Returns every notification, unlike GetNotificationsFromAsync, which filters by date.
        /// </summary>
        Task<IEnumerable<Notification>> GetAllNotificationsAsync();

        /// <summary>
        /// Returns only notifications from the given date on.
        /// </summary>
        Task<IEnumerable<Notification>> GetNotificationsFromAsync(DateTime date);

        /// <summary>
        /// Lets callers check for new notifications without downloading them.
        /// </summary>
        Task<bool> HasNewNotificationSinceAsync(DateTime date);

        /// <summary>
        /// Permet de marquer toutes les notifications comme "lu"
        /// </summary>
        Task ReadAllAsync();

        /// <summary>
        /// Permet de marquer une notification comme "lu"
        /// </summary>
        /// <param name="id">Identifiant de la notification à mettre à jour</param>
        Task<Notification> SetNotificationReadAsync(long id);

        /// <summary>
        /// Permet de marquer plusieurs notifications comme "lu"
        /// </summary>
        /// <param name="ids">Liste des notifications à marquer comme "lu"</param>
        Task<IEnumerable<Notification>> SetNotificationsReadAsync(IEnumerable<long> ids);

        /// <summary>
        /// Permet de supprimer une notification
        /// </summary>
        /// <param name="id">Identifiant de la notification à supprimer</param>
        Task DeleteNotificationAsync(long id);

        /// <summary>
        /// Permet de supprimer toutes les notifications
        /// </summary>
        Task DeleteAllNotificationsAsync();

        /// <summary>
        /// Count only, for badges, without loading the notifications.
        /// </summary>
        Task<int> GetUnreadNotificationCountAsync();
    }
}
