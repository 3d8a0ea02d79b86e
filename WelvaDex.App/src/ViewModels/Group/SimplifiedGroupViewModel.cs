/*
 * Presents a group in short form: id, title, picture and a news flag. The flag is computed from
 * stored notifications when a model is applied. After that it can only be switched on, by a
 * group.newsInGroup message that carries this group's id.
 */
using System;
using System.Linq;
using WelvaDex.App.Caching;
using WelvaDex.App.Caching.Interfaces;
using WelvaDex.App.Converters;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Core.Utils.Notifications.Data;
using WelvaDex.Data.Models;

namespace WelvaDex.App.ViewModels.Group
{
    [AvatarConverter(nameof(Picture), nameof(Title))]
    public class SimplifiedGroupViewModel : ViewModelBase, IInitializableFromModel<SimplifiedGroup>
    {
        private string _title = "Debug";

        public long Id { get; set; }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private MediaViewModel picture;

        public MediaViewModel Picture
        {
            get => picture;
            set => SetProperty(ref picture, value);
        }

        private bool hasNews;
        public bool HasNews
        {
            get => hasNews;
            set => SetProperty(ref hasNews, value);
        }

        public void InitializeFromModel(SimplifiedGroup response)
        {
            // Id must be assigned before the notification scan, which compares each notification's
            // group id against it.
            this.Id = response.Id;
            this.Title = response.Name;
            Picture = MediaViewModel.FromResponse(response.Picture);
            var notifications = Factory.Instantiate<INotificationService>().GetNotifications();
            // The group has news when any unread notification's data deserializes with a matching
            // GroupId. Unreadable data or a null notification list counts as no news.
            HasNews = notifications?.Any(x =>
            {
                if (x.Read)
                    return false;
                var data = TalsaVexData.FromSerializedValue(x.Data);
                if (data == null)
                    return false;
                return data.GroupId == Id;
            }) ?? false;
        }

        public static SimplifiedGroupViewModel FromModel(SimplifiedGroup model)
        {
            // The constructor subscribes before Id is set, so a message arriving in between is
            // compared against Id 0.
            var vm = new SimplifiedGroupViewModel();
            vm.InitializeFromModel(model);
            return vm;
        }

        public SimplifiedGroupViewModel()
        {
            MessagingServiceFactory.Current.Subscribe<long>("group.newsInGroup", (svc, groupId) =>
            {
                // Messages for other groups are ignored. The flag change is made on the main
                // thread.
                if (groupId != Id)
                    return;
                ThreadManagerFactory.ExecuteOnMainThread(() =>
                {
                    HasNews = true;
                });
            });
        }

        ~SimplifiedGroupViewModel()
        {
            MessagingServiceFactory.Current.Unsubscribe<long>("group.newsInGroup");
        }
    }
}
