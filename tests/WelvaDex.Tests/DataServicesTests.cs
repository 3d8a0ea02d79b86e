/*
 * End-to-end tests of the account, group, topic, timeline, notification, media, device, chat,
 * feedback and avatar services. Each test signs up a new e-mail so tests share no accounts. The
 * services are called without a token, so the acting user comes from Env: the latest SignUpAsync,
 * or the token given to Env.Use.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WelvaDex.Core.Exceptions.Auth;
using WelvaDex.Core.Utils.Gravatar;
using WelvaDex.Data.Api.Exceptions.Group;
using WelvaDex.Data.Api.Exceptions.Message;
using WelvaDex.Data.Api.Services;
using WelvaDex.Data.Models;
using Xunit;

namespace WelvaDex.Tests
{
    /// <summary>
    /// The WelvaDex.Data.Api services against the server stand-in, called as the app calls them.
    /// </summary>
    public class DataServicesTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so Env.Ready runs before every test.
        /// </summary>
        public DataServicesTests() => Env.Ready();

        [Fact]
        public async Task AccountIsCreatedConfirmedAndSignedIn()
        {
            var auth = new AuthService();
            var email = Env.NewEmail();
            Assert.True(await auth.RegisterAccount(email, "Ann", "Lee", "secret-1"));
            Assert.True((await auth.IsUserRegisteredAsync(email)).IsRegistered);
            // A password account starts unconfirmed, as the server's CreateAccount confirms only
            // accounts that have a provider. Sign-in is refused with InvalidCredentialsException
            // until Env.ConfirmAsync runs.
            Assert.False(await auth.IsMailConfirmedAsync(email));
            await Assert.ThrowsAsync<InvalidCredentialsException>(() => auth.TryAuthorizeAsync(email, "secret-1"));

            await Env.ConfirmAsync(email);
            Assert.True(await auth.IsMailConfirmedAsync(email));
            await Assert.ThrowsAsync<InvalidCredentialsException>(() => auth.TryAuthorizeAsync(email, "wrong"));
            var token = await auth.TryAuthorizeAsync(email, "secret-1");
            var user = await auth.GetUserInfosAsync(token.Token);
            Assert.Equal(email, user.Email);
            // The sign-in token also fetches the user's details and a non-empty speech key.
            Assert.False(string.IsNullOrEmpty(await auth.GetBingSpeechAPI(token.Token)));
            // Registering the same e-mail a second time fails with the message "DuplicateEmail".
            Assert.Equal("DuplicateEmail", (await Assert.ThrowsAsync<AccountCreationException>(() => auth.RegisterAccount(email, "Ann", "Lee", "secret-1"))).Message);
        }

        [Fact]
        public async Task GroupIsCreatedListedAndRenamed()
        {
            await Env.SignUpAsync(Env.NewEmail());
            // InitializeAccount makes the API-side user record for the signed-up account before
            // any group calls are made.
            await new UppperService().InitializeAccount();
            var groups = new GroupService();
            var group = await groups.CreateGroup("Family", GroupKind.family);
            await new TopicService().CreateTopic(group.Id, "News", false);
            Assert.Contains(await groups.GetList(), g => g.Id == group.Id);
            Assert.Equal("Home", (await groups.RenameGroup(group.Id, "Home")).Name);
            // Only the creator belongs to the new group, so the user list has exactly one entry.
            // An id that was never issued, such as 987654, raises GroupNotFoundException.
            Assert.Single(await groups.GetUserList(group.Id));
            await Assert.ThrowsAsync<GroupNotFoundException>(() => groups.GetGroup(987654));
        }

        [Fact]
        public async Task MessagesArePostedPagedEditedAndDeleted()
        {
            await Env.SignUpAsync(Env.NewEmail());
            var group = await new GroupService().CreateGroup("Club", GroupKind.association);
            var topic = await new TopicService().CreateTopic(group.Id, "Talk", false);
            var timeline = new TimelineService();
            var message = await timeline.PostMessage(topic.Id, "Hello");
            // The page is asked for at a date just past the posting time. It mixes Message and
            // TopicEvent rows, so both the new message and the topic's creation event must appear.
            var page = await timeline.GetTimelinePage(topic.Id, DateTime.UtcNow.AddSeconds(1));
            Assert.Contains(page.Rows.OfType<Message>(), m => m.Id == message.Id && m.Content == "Hello");
            Assert.Contains(page.Rows.OfType<TopicEvent>(), e => e.Type == TopicEventKind.createTopic);
            Assert.Equal("Hi", (await timeline.EditMessage(message.Id, "Hi")).Content);
            await timeline.Remove(message.Id);
            // Once a message is removed, editing its id fails with MessageNotFoundException.
            await Assert.ThrowsAsync<MessageNotFoundException>(() => timeline.EditMessage(message.Id, "again"));
        }

        [Fact]
        public async Task InvitationNotifiesTheInvitedUserWhoReadsAndDeletesIt()
        {
            var guest = Env.NewEmail();
            var guestToken = await Env.SignUpAsync(guest);
            // The second sign-up is the user who creates the group and topic and sends the
            // invitation. The guest only signed up and has created nothing.
            await Env.SignUpAsync(Env.NewEmail());
            var group = await new GroupService().CreateGroup("Work", GroupKind.business);
            var topic = await new TopicService().CreateTopic(group.Id, "Plans", true);
            Assert.True(await new TopicService().InviteUserOnTopic(topic.Id, new[] { guest }, false));

            Env.Use(guestToken);
            var notifications = new NotificationService();
            // After switching to the guest's token, the invitation is the guest's only unread
            // notification. Its serialized data carries the topic id, which the server's Notify
            // writes under "TopicId".
            Assert.Equal(1, await notifications.GetUnreadNotificationCountAsync());
            var invitation = (await notifications.GetAllNotificationsAsync()).Single();
            Assert.Equal(topic.Id, WelvaDex.Core.Utils.Notifications.Data.TalsaVexData.FromSerializedValue(invitation.Data).TopicId);
            Assert.True((await notifications.SetNotificationReadAsync(invitation.Id)).Read);
            // Marking the notification read drops the unread count to zero. Deleting it empties
            // the list.
            Assert.Equal(0, await notifications.GetUnreadNotificationCountAsync());
            await notifications.DeleteNotificationAsync(invitation.Id);
            Assert.Empty(await notifications.GetAllNotificationsAsync());
        }

        [Fact]
        public async Task PicturesAreUploadedAndServedBack()
        {
            await Env.SignUpAsync(Env.NewEmail());
            var group = await new GroupService().CreateGroup("Pics", GroupKind.family);
            // Placeholder.png is read from the test output directory.
            var png = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Placeholder.png"));
            var updated = await new GroupService().PostLogoFile(group.Id, new MemoryStream(png), "logo.png");
            var media = new MediaService();
            // The uploaded logo comes back byte for byte through its uid. A 20 by 20 thumbnail of
            // it is non-empty.
            Assert.Equal(png, await media.GetMediaFromUId(updated.Picture.Uid));
            Assert.NotEmpty(await media.GetMediaThumbnailFromUId(updated.Picture.Uid, 20, 20));
        }

        [Fact]
        public async Task DeviceChatFeedbackAndAvatarLookupReachTheirServers()
        {
            var email = Env.NewEmail();
            await Env.SignUpAsync(email);
            var group = await new GroupService().CreateGroup("Chat", GroupKind.family);
            // The caller's own group membership gives the id used to open a chat room with that
            // user.
            var me = await new GroupService().GetUserInfosForGroup(group.Id);
            // An empty registration id in the request still gives back a non-empty one.
            Assert.False(string.IsNullOrEmpty((await new DeviceService().RegisterDevice("", "push-token", PlatformKind.gcm, "m", "x", "Linux")).RegistrationId));
            Assert.NotNull(await new ChatServices().GetChatroomWithUser(me.Id));

            await new DiscourseService().SendFeedback("Idea", "More colours", false);
            // The feedback must then appear in the server's forum posts listing, fetched directly
            // over HTTP.
            using (var client = new HttpClient())
                Assert.Contains("More colours", await client.GetStringAsync(Env.Url.TrimEnd('/') + "/forum/posts.json"));
            // The avatar lookup for this new e-mail is expected to give null.
            Assert.Null(await new GravatarService().AvatarFromEmail(email));
        }
    }
}
