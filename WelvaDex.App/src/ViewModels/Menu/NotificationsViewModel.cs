/*
 * Holds the notification list for the current group as NotificationViewModel items. The list comes
 * from the local cache on first display and from the remote service on refresh. Two message
 * subscriptions chain together. An item's read message updates the cache, may announce that
 * everything is read, and then posts the reload message. The reload handler fetches from the
 * server and asks the menu dot to refresh. A topic change marks that topic's notifications read,
 * first in the cache and then on the server.
 */
using System;
using WelvaDex.App.Caching.Interfaces;
using WelvaDex.App.Messaging.Notifications;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Data.Models;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Input;

namespace WelvaDex.App.ViewModels.Menu
{
    public class NotificationsViewModel : BaseMenuViewModel
    {
        #region AttributesAndProperties
        bool isRefreshing;
        public bool IsRefreshing
        {
            get
            {
                return this.isRefreshing;
            }
            set
            {
                SetProperty(ref isRefreshing, value);
            }
        }
        bool clearing;
        ICommand clearCommand;
        public ICommand ClearCommand => ReturnCommand(ref clearCommand, async () => await clearAllAction(), () => !this.clearing);

        bool readingAll;
        ICommand readAllCommand;
        public ICommand ReadAllCommand => ReturnCommand(ref readAllCommand, async () => await readAllAction(), () => !this.readingAll);

        ICommand refreshCommand;
        public ICommand RefreshCommand => ReturnCommand(ref refreshCommand, async () => await refreshAction(), () => !this.IsRefreshing);

        ObservableCollection<NotificationViewModel> notifications;
        public ObservableCollection<NotificationViewModel> Notifications
        {
            get
            {
                return this.notifications;
            }
            set
            {
                SetProperty(ref notifications, value);
            }
        }
        #endregion

        public NotificationsViewModel()
        {
            // Listen to reload list message
            MessagingServiceFactory.Current.Subscribe("notification.refresh.list", async (IMessagingService svc) =>
            {
                // A reload always bypasses the cache, so every single read that passes through the
                // handler below ends in a remote fetch. The dot refresh is sent only after the
                // list has been replaced.
                await DisplayContent(force: true);
                svc.SendMessage("leftMenu.notificationDot.refresh");
            });

            // Listen to set read message
            MessagingServiceFactory.Current.Subscribe<NotificationReadArgs>("notification.setReadAndSaveCache", (IMessagingService svc, NotificationReadArgs args) =>
            {
                Caching.Interfaces.INotificationService notificationCacheService = Caching.Factory.Instantiate<Caching.Interfaces.INotificationService>();
                notificationCacheService.SetNotificationRead(args.NotificationId);
                // The all-read message is sent only when the cache reports no unread entries left,
                // for example after reading the last of three unread items.
                if (notificationCacheService.IsAllNotificationsRead())
                {
                    svc.SendMessage("notification.push.allRead");
                }

                // Reloading here brings the displayed items in line with the cache change just
                // made.
                MessagingServiceFactory.Current.SendMessage("notification.refresh.list");
            });

            
            // Listen to topic changed event
            Core.Session.Current.OnTopicChanged += Current_OnTopicChanged;
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the instance. It removes both
        /// subscriptions by message name and detaches the topic handler.
        /// </summary>
        ~NotificationsViewModel()
        {
            MessagingServiceFactory.Current.Unsubscribe("notification.refresh.list");
            MessagingServiceFactory.Current.Unsubscribe<NotificationReadArgs>("notification.setReadAndSaveCache");
            Core.Session.Current.OnTopicChanged -= Current_OnTopicChanged;
        }

        private void Current_OnTopicChanged(object sender, Core.Events.Session.TopicChangedEventArgs e)
        {
            // Set flag IsRead at local cache
            IEnumerable<long> idsRead = Caching.Factory.Instantiate<Caching.Interfaces.INotificationService>().SetNotificationsReadForTopicId(e.NewTopicId);

            // Set flag IsRead at server side
            Services.Interfaces.INotificationService notServices = Services.Factory.Instantiate<Services.Interfaces.INotificationService>();
            // The returned task is not awaited, so the handler returns before the server has
            // received the ids that the cache marked read.
            notServices.SetNotificationsReadAsync(idsRead).ConfigureAwait(false);
        }

        public override async Task InitViewModel()
        {
            // First display uses the cache, and the dot refresh follows once the list is set.
            await DisplayContent(force: false);
            MessagingServiceFactory.Current.SendMessage("leftMenu.notificationDot.refresh");
        }

        private async Task readAllAction()
        {
            this.readingAll = true;

            try
            {
                // The service is called only when at least one item is unread. With an empty list,
                // or with every item read, nothing is sent.
                if (Notifications.Any(x => !x.Read))
                {
                    // Read all method
                    Services.Interfaces.INotificationService notificationService = Services.Factory.Instantiate<Services.Interfaces.INotificationService>();
                    await notificationService.ReadAll();
                    MessagingServiceFactory.Current.SendMessage("notification.push.allRead");
                }
            }
            finally
            {
                this.readingAll = false;
            }
        }

        private async Task clearAllAction()
        {
            this.clearing = true;

            try
            {
                Services.Interfaces.INotificationService notificationService = Services.Factory.Instantiate<Services.Interfaces.INotificationService>();
                await notificationService.DeleteAllNotificationsAsync();
                MessagingServiceFactory.Current.SendMessage("notification.push.allRead");

                // The list is emptied only after the remote delete completes. If the delete
                // throws, the items stay and the flag is still cleared.
                ThreadManagerFactory.ExecuteOnMainThread(() =>
                {
                    // Unset all list with empty list
                    Notifications = new ObservableCollection<NotificationViewModel>();
                });

            }
            finally
            {
                this.clearing = false;
            }
        }

        private async Task refreshAction()
        {
            this.IsRefreshing = true;

            try
            {
                await DisplayContent(force: true);
            }
            finally
            {
                this.IsRefreshing = false;
            }
        }

        private async Task DisplayContent(bool force)
        {
            // Without a selected group the id is 0, so GetRemoteData returns null and Render
            // produces an empty collection.
            IEnumerable<Data.Models.Notification> list = await GetRemoteData(Core.Session.Current.Group?.Id ?? 0, force);
            this.Notifications = Render(list);
        }

        private ObservableCollection<NotificationViewModel> Render(IEnumerable<Data.Models.Notification> list)
        {
            if (list == null || !list.Any()) return new ObservableCollection<NotificationViewModel>();
            else
            {
                return list.Select(NotificationViewModel.FromModel)
                              .ToObservableCollection();
            }
        }

        internal async Task<IEnumerable<Data.Models.Notification>> GetRemoteData(long groupId, bool force)
        {
            if (groupId == 0) return null;
            Caching.Interfaces.INotificationService cacheService = Caching.Factory.Instantiate<Caching.Interfaces.INotificationService>();

            IEnumerable<Data.Models.Notification> data = null;
            // Without force the cache is tried first. A null result from the cache is returned as
            // it is. A non-null but empty result falls through to the server. For example, a cache
            // holding zero notifications triggers a remote fetch, while a null from the cache ends
            // with an empty list.
            if (!force)
            {
                data = cacheService.GetNotifications();
            }

            if (force || (data != null && !data.Any()))
            {
                Services.Interfaces.INotificationService notService = Services.Factory.Instantiate<Services.Interfaces.INotificationService>();
                // The remote result is returned without being written to the cache here.
                data = await notService.GetAllNotificationsAsync();
            }

            return data;
        }
    }
}
