/*
 * Holds the display state of one topic in a list and keeps it current through app-wide messages.
 * The static factories create an instance and call InitializeFromModel. That method fills owner,
 * member count, flags and picture, computes HasNews from cached unread notifications, reads access
 * statistics from the last-run history, and subscribes to picture changes. The constructor
 * subscribes to topic-change, notification-read, new-news and move-to-discussion messages, and the
 * finalizer unsubscribes them by name. GotoTopicCommand broadcasts a topic change that every
 * instance receives. Each instance then sets IsCurrentTopic by comparing ids, and the newly
 * current one marks its cached notifications read.
 */
using System;
using System.Linq;
using System.Windows.Input;
using WelvaDex.App.Converters;
using WelvaDex.App.Messaging.Timeline;
using WelvaDex.App.Messaging.Topic;
using WelvaDex.Core;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Data.Models;
using Xamarin.Forms;
using WelvaDex.App.Messaging.Notifications;
using CacheFactory = WelvaDex.App.Caching.Factory;
using ServiceFactory = WelvaDex.App.Services.Factory;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Core.Utils.Notifications.Data;

namespace WelvaDex.App.ViewModels.Topic
{
    [AvatarConverter(nameof(Picture), nameof(Title))]
    public class TopicViewModel : ViewModelBase, IInitializableFromModel<Data.Models.Topic>
    {
        /// <summary>
        /// Compared against the topic id carried by each incoming message to decide whether a
        /// broadcast concerns this instance.
        /// </summary>
        internal long topicId;
        private bool isMemberOf;
        private bool isPrivate;
        private uint memberCount;
        private string memberCountTitle;
        private string title;
        private string summary;
        private UserViewModel owner;
        private MediaViewModel picture;
        private bool hasPicture;
        private bool isCurrentTopic;
        private bool hasNews;
        private ICommand gotoTopic;
        /// <summary>
        /// Becomes true once InitMessages has subscribed to picture changes, so the finalizer
        /// removes that subscription only when it exists.
        /// </summary>
        private bool mustDeleteMessages;
        private bool canChangeTopic = true;
        /// <summary>
        /// Left at 0 and DateTime.MinValue when the last-run history has no entry for this topic.
        /// </summary>
        internal long accessCount { get; private set; }
        internal DateTime lastAccessDate { get; private set; } = DateTime.MinValue;

        public bool IsMemberOf
        {
            get { return isMemberOf; }
            set { SetProperty(ref isMemberOf, value); }
        }

        public bool IsPrivate
        {
            get { return isPrivate; }
            set { SetProperty(ref isPrivate, value); }
        }

        public uint MemberCount
        {
            get { return memberCount; }
            set
            {
                SetProperty(ref memberCount, value, changeAction: () =>
                {
                    // Examples: 1 gives "1 Upper", 3 gives "3 Uppers", and 0 also gives the
                    // singular "0 Upper".
                    MemberCountTitle = string.Format("{0} Upper{1}", memberCount, memberCount > 1 ? "s" : "");
                });
            }
        }

        public string MemberCountTitle
        {
            get { return memberCountTitle; }
            set { SetProperty(ref memberCountTitle, value); }
        }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public string Summary
        {
            get { return summary; }
            set { SetProperty(ref summary, value); }
        }

        public UserViewModel Owner
        {
            get { return owner; }
            set { SetProperty(ref owner, value); }
        }

        public MediaViewModel Picture
        {
            get { return picture; }
            set { SetProperty(ref picture, value); }
        }
        
        public bool HasPicture
        {
            get { return hasPicture; }
            set { SetProperty(ref hasPicture, value); }
        }
        
        public bool IsCurrentTopic
        {
            get { return isCurrentTopic; }
            set { SetProperty(ref isCurrentTopic, value); }
        }

        public bool CanChangeTopic
        {
            get { return this.canChangeTopic; }
            set { SetProperty(ref this.canChangeTopic, value); }
        }
        
        public bool HasNews
        {
            get { return hasNews; }
            set { SetProperty(ref hasNews, value); }
        }
        
        public ICommand GotoTopicCommand
        {
            get => gotoTopic ?? (gotoTopic = new Command(() =>
            {
                // No message is sent for the topic already shown or when switching is disabled.
                if(IsCurrentTopic || this.CanChangeTopic == false)
                    return;
                
                var args = new ChangeTopicMessageArguments() {TargetTopicId = this.topicId};
                // Every subscribed TopicViewModel handles this, including this one.
                MessagingServiceFactory.Current.SendMessage("timeline.changeTopic", args);
            }));
        }

        public static TopicViewModel FromResponse(Data.Models.Topic response)
        {
            var instance = new TopicViewModel();
            instance.InitializeFromModel(response);
            return instance;
        }
        public static TopicViewModel FromResponse(TopicWithFirstOwner response)
        {
            var instance = new TopicViewModel();
            instance.InitializeFromModel(response);
            return instance;
        }

        public TopicViewModel()
        {
            // After notifications are marked read, the matching topic recomputes HasNews from the
            // remaining cached notification ids on the main thread.
            MessagingServiceFactory.Current.Subscribe<NotificationReadArgs>("notification.setReadAndSaveCache", (svc, args) => 
            {
                if (args.TopicId != this.topicId)
                    return;
            
                ThreadManagerFactory.ExecuteOnMainThread(() =>
                {
                    this.HasNews = CacheFactory.NotificationService.GetNotificationIdsForTopicId(this.topicId).Any();
                });
            });

            // Every instance updates IsCurrentTopic; only the newly current topic with news goes
            // on to mark notifications read.
            MessagingServiceFactory.Current.Subscribe<ChangeTopicMessageArguments>("timeline.changeTopic", async (svc, args) =>
            {   
                this.IsCurrentTopic = args.TargetTopicId == this.topicId;

                if(this.IsCurrentTopic == false || this.HasNews == false)
                    return;

                try
                {
                    var notificationIds = CacheFactory.Instantiate<Caching.Interfaces.INotificationService>().
                        GetNotificationIdsForTopicId(args.TargetTopicId).ToList();
        
        
                    // Returning here still runs the finally block, so HasNews is cleared even when
                    // no cached ids exist.
                    if(notificationIds.Any() == false)
                        return;
        
                    await ServiceFactory.Instantiate<INotificationService>().SetNotificationsReadAsync(notificationIds);
                }
                finally
                {
                    // HasNews is cleared even when the service call throws.
                    ThreadManagerFactory.ExecuteOnMainThread(() =>
                    {
                        this.HasNews = false;
                    });
                }


            });
            
            // Only the topic whose id matches the payload raises its news flag.
            MessagingServiceFactory.Current.Subscribe<long>("topic.newsInTopic", (svc, tId) =>
            {
                if (this.topicId != tId)
                    return;

                this.HasNews = true;
            });
            
            // The payload is ignored: any move to a discussion clears the current flag on every
            // topic.
            MessagingServiceFactory.Current.Subscribe<Data.Models.GroupUser>("chatroom.moveToDiscussion", (svc, model) =>
            {
                this.IsCurrentTopic = false;
            });
        }

        ~TopicViewModel()
        {
            MessagingServiceFactory.Current.Unsubscribe<NotificationReadArgs>("notification.setReadAndSaveCache");
            MessagingServiceFactory.Current.Unsubscribe("chatroom.moveToDiscussion");
            MessagingServiceFactory.Current.Unsubscribe<long>("topic.newsInTopic");
            MessagingServiceFactory.Current.Unsubscribe<ChangeTopicMessageArguments>("timeline.changeTopic");

            // The picture subscription exists only if InitializeFromModel ran, which this flag
            // records.
            if (this.mustDeleteMessages)
                MessagingServiceFactory.Current.Unsubscribe<TopicImageChangedArguments>("topic.pictureChange");
        }

        public static TopicViewModel FromDataModel(Data.Models.Topic model)
        {
            var instance = new TopicViewModel();
            instance.InitializeFromModel(model);
            return instance;
        }

        /// <summary>
        /// The switch permission is applied after initialization, so it overrides the default of
        /// true.
        /// </summary>
        public static TopicViewModel FromDataModel(Data.Models.Topic model, bool canChangeTopic)
        {
            var instance = FromDataModel(model);
            instance.CanChangeTopic = canChangeTopic;
            return instance;
        }
        public void InitializeFromModel(Data.Models.Topic response)
        {
            // Specific to Topic With First Owner
            if (response is TopicWithFirstOwner)
            {
                Owner = UserViewModel.FromUserInfos((response as TopicWithFirstOwner).FirstOwner);
                MemberCount = (response as TopicWithFirstOwner).UppersCount;
            }
            else
            {
                Owner = UserViewModel.FromUserInfos(response.Owners?.FirstOrDefault()?.GroupUser);
                MemberCount = (uint)(response.Uppers?.Count() ?? 1);
            }

            // Common to all topic models
            topicId = response.Id;
            // The value is false when the session has no topic.
            IsCurrentTopic = response.Id == Core.Application.Current.Session.Topic?.Id;
            IsPrivate = response.Locked;
            IsMemberOf = response.IsMemberOf;
            Title = response.Name;
            Summary = response.Summary;
            HasPicture = response.Picture != null;
            Picture = MediaViewModel.FromResponse(response.Picture);
            // True when at least one cached notification is unread and its deserialized data names
            // this topic. Unreadable data is skipped and a null notification list gives false.
            // This relies on topicId having been set just above.
            HasNews = CacheFactory.Instantiate<Caching.Interfaces.INotificationService>().GetNotifications()?.Any(x =>
            {
                if (x.Read)
                    return false;
            
                var data = TalsaVexData.FromSerializedValue(x.Data);
                if (data == null)
                    return false;

                return data.TopicId == this.topicId;
            }) ?? false;

            // Walks the group entry and then the topic entry; a miss at either level leaves the
            // value null, and the default is applied on the next line.
            var accessCount = Core.Application.Current.LastRun.GroupHistory.FirstOrDefault(x => x.GroupId == response.GroupId)?.Topics?.FirstOrDefault(x => x.TopicId == response.Id)?.AccessCount;
            this.accessCount = accessCount ?? 0;
            var lastAccessDate = Core.Application.Current.LastRun.GroupHistory.FirstOrDefault(x => x.GroupId == response.GroupId)?.Topics?.FirstOrDefault(x => x.TopicId == response.Id)?.LastAccess;
            this.lastAccessDate = lastAccessDate ?? DateTime.MinValue;
            
            InitMessages();
            
        }
        private void InitMessages()
        {
            // On a change for this topic, the topic is fetched again and its picture and
            // HasPicture are refreshed from the server copy.
            MessagingServiceFactory.Current.Subscribe<TopicImageChangedArguments>("topic.pictureChange", async (svc, args) =>
            {
                if (args.TopicId != this.topicId)
                    return;

                var result = await ServiceFactory.Instantiate<ITopicService>().GetTopic(args.TopicId);
            
                HasPicture = result.Picture != null;
                Picture = MediaViewModel.FromResponse(result.Picture);
            });

            this.mustDeleteMessages = true;
        }
        
    }
}
