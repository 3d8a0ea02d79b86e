/*
 * Drives a chat screen for a group member: it loads the chatroom shared with that member and
 * reacts to app-wide messages. The parameterless constructor registers handlers for three
 * messages: reloading the room, switching to another member's discussion, and jumping to a
 * timeline topic. The member constructor runs it first and then stores the member. InitViewModel
 * must run after a member is known, and it passes the room id on to DisplayContent.
 */
using System;
using System.Threading.Tasks;
using WelvaDex.App.Messaging.Timeline;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.ViewModels.Timeline;
using WelvaDex.App.Views;
using WelvaDex.App.Views.Menu;
using WelvaDex.Core.Utils;
using WelvaDex.Data.Models;
using Xamarin.Forms;

namespace WelvaDex.App.ViewModels.Chat
{
    public class ChatroomViewModel : TalklineableViewModel
    {
        /// <summary>
        /// Set to 0 when no chatroom was found for the member.
        /// </summary>
        private long chatroomId;

        private ChatRoom chatRoom;
        public ChatRoom ChatRoom
        {
            get => this.chatRoom;
            set { this.SetProperty(ref this.chatRoom, value); }
        }

        /// <summary>
        /// The member whose chatroom is shown. It is replaced when a moveToDiscussion message
        /// arrives.
        /// </summary>
        GroupUser groupUser;

        public ChatroomViewModel(GroupUser groupUser) : this()
        {
            this.groupUser = groupUser;

        }

        private string message;
        public string Message
        {
            get => this.message;
            set { this.SetProperty(ref this.message, value); }
        }

        private string title;
        public string Title
        {
            get => this.title;
            set { this.SetProperty(ref this.title, value); }
        }

        private UserViewModel user;
        public UserViewModel User
        {
            get => this.user;
            set { this.SetProperty(ref this.user, value); }
        }

        public ChatroomViewModel()
        {
            MessagingServiceFactory.Current.Subscribe("chatroom.reload", async svc =>
            {
                // Reloads the room id stored by the last InitViewModel, passing force: true.
                await this.DisplayContent(this.chatroomId, force: true);
            });

            // The handlers left by the timeline are removed before this room's own are added.
            MessagingServiceFactory.Current.Unsubscribe<GroupUser>("chatroom.moveToDiscussion");
            MessagingServiceFactory.Current.Unsubscribe<ChangeTopicMessageArguments>("timeline.changeTopic");

            // Switching discussion hides the left menu, swaps the member and reloads the room in
            // this same view model, with no new navigation.
            MessagingServiceFactory.Current.Subscribe<GroupUser>("chatroom.moveToDiscussion", async (svc, groupUser) =>
            {
                svc.SendMessage("leftMenu.hide");
                this.groupUser = groupUser;
                await this.InitViewModel();
            });

            MessagingServiceFactory.Current.Subscribe<ChangeTopicMessageArguments>("timeline.changeTopic", async (svc, args) =>
            {
                svc.SendMessage("leftMenu.hide");
                // The target topic is fetched and set as the session topic before the timeline
                // page is built.
                var topic = await Factory.Instantiate<ITopicService>().GetTopic(args.TargetTopicId);
                Core.Session.Current.SetTopic(topic);
                var navigation = (Application.Current.MainPage as LeftMenuMasterDetailPage).CurrentNavigation.Navigation;
                // The new TimelinePage is inserted beneath the current root, and the stack is then
                // popped to root. This leaves the timeline as the only page and drops this chat
                // page.
                navigation.InsertPageBefore(new Views.TimelinePage(new TimelineViewModel(), false), navigation.NavigationStack[0]);
                await navigation.PopToRootAsync();
            });
        }

        ~ChatroomViewModel()
        {
            // Only the reload handler is removed at finalization.
            MessagingServiceFactory.Current.Unsubscribe("chatroom.reload");
        }

        public override async Task InitViewModel()
        {
            // Requires groupUser to be set, either through the member constructor or by a
            // moveToDiscussion message; otherwise Id is read from null.
            this.User = UserViewModel.FromUserInfos(this.groupUser);
            this.ChatRoom = await Factory.Instantiate<IChatroomService>().GetChatroomWithUser(this.groupUser.Id);
            // The chatroom service returns a null chatroom on any error, and that null becomes id
            // 0.
            this.chatroomId = this.ChatRoom?.Id ?? 0;
            await this.DisplayContent(this.chatroomId);
        }

        internal override async Task DisplayContent(long id, bool force = false)
        {
            await Task.FromResult(true);
        }
    }
}
