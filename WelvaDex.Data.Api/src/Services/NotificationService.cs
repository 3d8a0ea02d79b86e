/*
 * Reads, marks and deletes the current user's notifications through relative routes held as
 * constants, some filled in with string.Format. Dates are written with the "s" pattern
 * (yyyy-MM-ddTHH:mm:ss), with no time zone offset. Most methods return the response's Data through
 * a null-conditional, so a null response yields null rather than an exception. The delete and
 * read-all calls ignore their result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelvaDex.Core.REST;
using WelvaDex.Core.Utils.Serialization;
using WelvaDex.Data.Api.Requests.Notifications;
using WelvaDex.Data.Models;
using WelvaDex.Data.Source;
using Newtonsoft.Json;

namespace WelvaDex.Data.Api.Services
{
    public class NotificationService : ServiceBase, INotificationService
    {
        /// <summary>
        /// This route serves both the list GET and the delete-all DELETE.
        /// </summary>
        private const string NOTIF_ALL = "notification/user/all";
        private const string NOTIF_READ_ALL = "notification/user/read/all";
        private const string NOTIF_GET_FROM = "notification/user/from/{0}";
        private const string NOTIF_NEW_SINCE = "notification/user/news/from/{0}";
        private const string NOTIF_USER_COUNT = "notification/user/unread/count";
        private const string NOTIF_READ = "notification/read/{0}";
        private const string NOTIF_READ_ARRAY = "notification/read";
        private const string NOTIF_DELETE = "notification/{0}";

        public async Task DeleteNotificationAsync(long id)
        {
            await DeleteAsync(string.Format(NOTIF_DELETE, id)).ConfigureAwait(false);
        }

        public async Task DeleteAllNotificationsAsync()
        {
            await DeleteAsync(NOTIF_ALL).ConfigureAwait(false);
        }

        public async Task<IEnumerable<Notification>> GetAllNotificationsAsync()
        {
            var res = await GetAsync<NotificationCollection>(NOTIF_ALL).ConfigureAwait(false);
            return res?.Data;
        }

        public async Task<IEnumerable<Notification>> GetNotificationsFromAsync(DateTime date)
        {
            var res = await GetAsync<NotificationCollection>(string.Format(NOTIF_GET_FROM, date.ToString("s")))
                .ConfigureAwait(false);
            return res?.Data;
        }

        public async Task<bool> HasNewNotificationSinceAsync(DateTime date)
        {
            // The check is delegated entirely to GetBooleanAsync; no exception is caught here.
            return await GetBooleanAsync(string.Format(NOTIF_NEW_SINCE, date.ToString("s"))).ConfigureAwait(false);
        }

        public async Task ReadAllAsync()
        {
            await PutAsync(NOTIF_READ_ALL).ConfigureAwait(false);
        }

        public async Task<Notification> SetNotificationReadAsync(long id)
        {
            var result = await PutAsync<Notification>(string.Format(NOTIF_READ, id)).ConfigureAwait(false);
            return result?.Data;
        }

        public async Task<IEnumerable<Notification>> SetNotificationsReadAsync(IEnumerable<long> ids)
        {
            // ids is enumerated once by ToArray, so a null ids throws ArgumentNullException before
            // any request is made.
            var result =
                await
                    PutAsync<ReadNotificationsRequest, IEnumerable<Notification>>(NOTIF_READ_ARRAY,
                        new ReadNotificationsRequest {Ids = ids.ToArray()}).ConfigureAwait(false);
            return result?.Data;
        }

        public async Task<int> GetUnreadNotificationCountAsync()
        {
            // The count is parsed from the string handed to the callback; anything int.TryParse
            // rejects, such as an empty or non-numeric text, gives 0, while "7" gives 7.
            return await GetWithCallbackAsync<int>(NOTIF_USER_COUNT, reqResult =>
            {
                int number;
                return Task.FromResult(!int.TryParse(reqResult, out number) ? 0 : number);
            });
        }

        public NotificationService() : base("application/json")
        {
        }
    }
}
