/*
 * Builds the app's main shell: a menu page split on portrait whose detail is a second
 * master-detail page holding the talkline pane and a navigation stack rooted at the timeline.
 * Display creates this nested structure and installs it as the main page, and the internal
 * properties reach back into it by casting. The private constructor subscribes to messaging topics
 * for push notifications, showing or hiding the menu and starting the audio talkline. It also
 * registers a websocket handler for topic-member removals, and the finalizer unsubscribes these.
 */
using System;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;
using Xamarin.Forms;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.ViewModels;
using WelvaDex.App.ViewModels.Timeline;
using WelvaDex.Core;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Insights;
using WelvaDex.Core.InternalWebsockets.Messages.In.TopicMember;
using WelvaDex.Core.Translate;
using WelvaDex.Core.UI.Extensions;
using WelvaDex.Core.UI.Messaging;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Core.Utils.Notifications;
using WelvaDex.Data.Models;

namespace WelvaDex.App.Views.Menu
{
    public class LeftMenuMasterDetailPage : MasterDetailPage
    {
        /// <summary>
        /// Relies on Detail being a TalklineMasterDetailPage, as Display builds it; otherwise the
        /// as-cast yields null and reading Detail throws.
        /// </summary>
        internal NavigationPage CurrentNavigation => ((MasterDetailPage)(Detail as TalklineMasterDetailPage)).Detail as NavigationPage;
        internal Page DisplayedPage => CurrentNavigation.CurrentPage;
        internal AppMenuPage MenuPage => Master as AppMenuPage;
        /// <summary>
        /// Null when the page on top of the stack is not a
        /// ViewModelBasePage&lt;TalklineableViewModel&gt;.
        /// </summary>
        internal TalklineableViewModel TalklineableViewModel => (CurrentNavigation.CurrentPage as ViewModelBasePage<TalklineableViewModel>)?.ViewModel;

        private void DisplayNotification(NotificationBase notification)
        {
            if (notification == null || notification.IsSilentNotification == true) return;

            // A tap action is attached only when the notification carries ExtraData; tapping runs
            // the notification's action through the notification service.
            Toast.Display(notification.Title, notification.Message, new NotificationOptions()
            {
                AnimationKind = NotificationAnimation.slideFromLeftToRight,
                Icon = ImageSourceExtensions.FromResource(typeof(LocalAssetExtension), $"{nameof(WelvaDex)}.Core.UI.Assets.Icons.notif.png"),
                BackgroundColor = Xamarin.Forms.Application.Current.Resources.GetColor("actionColor", "#a9a9a9"),
                OnTapAction = notification.ExtraData == null ? (Action)null : () => { Factory.NotificationService.ExecuteActionAsync(notification); }
            });
        }

        private LeftMenuMasterDetailPage()
        {
            this.MasterBehavior = MasterBehavior.SplitOnPortrait;

            // Subscribe to every kind of push notifications
            MessagingServiceFactory.Current.Subscribe<NotificationBase>("notification.push.received", (svc, notif) =>
            {
                if (notif == null || notif.IsSilentNotification == true) return;

                // A received push is both shown as a toast and handed to the notification service,
                // which propagates the messages it contains.
                DisplayNotification(notif);

                Factory.Instantiate<INotificationService>().PropagateMessagesFromNotification(notif);
            });
            MessagingServiceFactory.Current.Subscribe<NotificationBase>("notification.push.opened", async (svc, notif) => 
            {
                if (notif == null || notif.IsSilentNotification == true) return;

                // An opened push skips the toast and directly runs the notification's action.
                await Factory.Instantiate<INotificationService>().ExecuteActionAsync(notif);
            });
            MessagingServiceFactory.Current.Subscribe("leftMenu.hide", svc => this.IsPresented = false);
            MessagingServiceFactory.Current.Subscribe("leftMenu.show", svc => this.IsPresented = true);

            MessagingServiceFactory.Current.Subscribe("cognitive.clientReady", async svc =>
            {
                try
                {
                    // The transcription client is started before connecting to the voice server
                    // and joining the topic's conference number with the group user's credentials.
                    await WelvaDex.Core.Application.Current.Session.TranscriptionClient.StartAsync();

                    IGroupVoiceInteraction g = GroupVoiceInteractionFactory.Instance;
                    g.Connect(Session.Current.GroupUser.Upper.AsteriskUserLogin, Session.Current.GroupUser.Upper.AsteriskUserSecret, Session.Current.Group.AsteriskServerIP);
                    g.Join(Session.Current.Topic.ConfCallNumber, JoinOptions.none);

                    WelvaDex.Core.Application.Current.InsightsEvents(ApplicationInsightsEvents.joinAudioTopic);

                    // Pops the popup shown while the talkline was starting, then tells listeners
                    // that transcription can begin.
                    await NavigationExtensions.PopPopupOnMainThreadAsync(CurrentNavigation.Navigation);

                    MessagingServiceFactory.Current.SendMessage("talkline.readyToTranscript");
                }
                catch (Exception ex)
                {
                    // The popup is popped on failure too, so it does not stay on screen after the
                    // error toast.
                    await NavigationExtensions.PopPopupOnMainThreadAsync(CurrentNavigation.Navigation);

                    Toast.Error("TALKLINE_ERROR_MESSAGE".InternationalizeString(Area.groups));

                    // Only whether the login and secret are blank is reported, alongside the
                    // server address.
                    Crashes.TrackError(ex, new Dictionary<string, string>()
                    {
                        { "Action", "Talkline Initialization" },
                        { "AsteriskUserLoginEmpty", string.IsNullOrWhiteSpace(Session.Current.GroupUser.Upper.AsteriskUserLogin).ToString() },
                        { "AsteriskUserSecretEmpty", string.IsNullOrWhiteSpace(Session.Current.GroupUser.Upper.AsteriskUserSecret).ToString() },
                        { "AsteriskServer", Session.Current.Group.AsteriskServerIP }
                    });
                }
            });

            // Registration happens after the messaging subscriptions and is undone by
            // UnInitWebsocketEvents in the finalizer.
            this.InitWebsocketEvents();
        }

        ~LeftMenuMasterDetailPage()
        {
            this.UnInitWebsocketEvents();
            // Runs only when the page is garbage-collected, releasing the same messaging topics
            // the constructor subscribed to.
            MessagingServiceFactory.Current.Unsubscribe<NotificationBase>(new[] { "notification.push.received", "notification.push.opened" });
            MessagingServiceFactory.Current.Unsubscribe<long>("timeline.leftTopic");
            MessagingServiceFactory.Current.Unsubscribe("leftMenu.hide", "cognitive.clientReady", "leftMenu.show");
        }

        private void InitWebsocketEvents()
        {
            // The page itself is the handler's owner key, which Off uses to remove it.
            Session.Current.InternalWebsocketClient.On<NotifyTopicMemberRemoved>(this, this.OnTopicMemberRemoved);
        }

        private void UnInitWebsocketEvents()
        {
            Session.Current.InternalWebsocketClient.Off<NotifyTopicMemberRemoved>(this);
        }

        private void OnTopicMemberRemoved(NotifyTopicMemberRemoved req)
        {
            // A removal concerning the currently open group and topic is ignored here; only the
            // cached data of other topics is cleared.
            if (req.GroupId == Session.Current.Group.Id && req.TopicId == Session.Current.Topic.Id)
                return;

            // Update cache, as if I quitted the removed group already
            Caching.Factory.GroupCacheService.EmptyGroupDetails(req.GroupId);
            // Clears the topic and its details, then drops it from the group's topic lists before
            // the menu reloads them.
            Caching.Factory.TopicCacheService.EmptyTopic(req.TopicId);
            Caching.Factory.TopicCacheService.EmptyTopicDetails(req.TopicId);
            Caching.Factory.TopicCacheService.RemoveTopicFromLists(req.GroupId, req.TopicId);
            // The menu page reacts to this message by reloading its topics from the updated cache.
            MessagingServiceFactory.Current.SendMessage("leftMenu.reloadTopics");
        }

        public static void Display()
        {
            // Opens the timeline without showing the topic details.
            Display(false);
        }

        public static void Display(bool openTopicDetails)
        {
            // The flag is passed to the TimelinePage at the root of the navigation stack, and a
            // new shell replaces any previous main page.
            WelvaDex.Core.Application.Current.AppInstance.SetMainPage(new LeftMenuMasterDetailPage()
            {
                Master = new AppMenuPage(),
                Detail = new TalklineMasterDetailPage()
                {
                    Master = new Talkline.TalklinePage(),
                    Detail = new NavigationPage(new TimelinePage(new TimelineViewModel(), openTopicDetails))
                }
            });
        }
    }
}
