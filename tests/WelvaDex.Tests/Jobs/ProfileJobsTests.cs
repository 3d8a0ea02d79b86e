/*
 * Checks profile features through the device program: the profile tabs, the avatar, the summary,
 * feedback posted to the forum, and the contacts panel with its chat room. Owner creates a
 * confirmed account with a group and topic as the session's, a script runs on a fresh Phone, and
 * results are read from its screens, the server log in Env.Printed, or service queries. Screen
 * returns the output of the first command whose echoed line equals the one given, while
 * Phone.After returns the last one whose line starts with the text.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WelvaDex.Data.Api.Services;
using WelvaDex.Data.Models;
using Xunit;

namespace WelvaDex.Tests.Jobs
{
    /// <summary>
    /// Through the device program: the profile, the avatar, the summary, the feedback,
    /// the contacts panel and its chat room.
    /// </summary>
    public class ProfileJobsTests
    {
        /// <summary>
        /// The profile entry is the menu element printed as "StackLayout: (NControlView)".
        /// </summary>
        const string Profile = "tap \"NavigationMenu\"\ntap \"StackLayout: (NControlView)\"\n";

        /// <summary>
        /// Phone.SignIn taps group 1 in the selector and waits until its timeline shows its first
        /// item.
        /// </summary>
        static string SignIn(string email) => Phone.SignIn(email, "1");

        /// <summary>
        /// A confirmed account, signed in as the session's, owning a group with the topic "Kitchen".
        /// </summary>
        static async Task<Topic> Owner(string email)
        {
            await Env.SignUpAsync(email);
            var group = await new GroupService().CreateGroup("Home", GroupKind.family);
            // The topic is returned so tests can reach its GroupId.
            return await new TopicService().CreateTopic(group.Id, "Kitchen", false);
        }

        /// <summary>
        /// What the device showed after this command line.
        /// </summary>
        static string Screen(string shown, string command) => shown.Split("\n> ").First(p => p.StartsWith(command + "\n"));

        [Fact]
        public async Task ProfileFromTheMenuShowsItsTabs()
        {
            var email = Env.NewEmail();
            await Owner(email);
            // Screen is split on each echoed command, so each assertion below reads only the
            // screen printed after the named tap.
            var shown = new Phone().Run(SignIn(email) + Profile + "tap \"LEADER_OF_TAB\"\ntap \"SETTINGS_TAB\"\n");
            Assert.Contains(email, Screen(shown, "tap \"StackLayout: (NControlView)\""));
            Assert.Contains("Kitchen", Screen(shown, "tap \"LEADER_OF_TAB\""));
            var settings = Screen(shown, "tap \"SETTINGS_TAB\"");
            Assert.Contains("== UserProfilePage ==", settings);
            Assert.Contains("LANGUAGE", settings);
            Assert.Contains("1.0.0 (1.0.0.0)", settings);
        }

        [Fact]
        public async Task AvatarIsUploadedThenRemoved()
        {
            var email = Env.NewEmail();
            var topic = await Owner(email);
            var png = Path.Combine(AppContext.BaseDirectory, "Placeholder.png");
            // The path line after "Gallery" is the picked image, and "wait" holds until
            // REMOVE_PHOTO appears, meaning the upload has finished.
            var shown = new Phone().Run(SignIn(email) + Profile + $"tap \"UPLOAD_PHOTO\"\ntap \"Gallery\"\n{png}\nwait \"[button] REMOVE_PHOTO\"\ntap \"REMOVE_PHOTO\"\n");
            Assert.DoesNotContain("[button] REMOVE_PHOTO", Screen(shown, "tap \"StackLayout: (NControlView)\""));
            Assert.Contains("[button] REMOVE_PHOTO", Screen(shown, "wait \"[button] REMOVE_PHOTO\""));
            Assert.DoesNotContain("[button] REMOVE_PHOTO", Screen(shown, "tap \"REMOVE_PHOTO\""));
            // Read back through the service with the owner's session still current; after removal,
            // Picture must be null.
            Assert.Null((await new GroupService().GetUserInfosForGroup(topic.GroupId)).Picture);
        }

        [Fact]
        public async Task SummaryIsSaved()
        {
            var email = Env.NewEmail();
            var topic = await Owner(email);
            // The output is not checked; the saved summary is read back through the service.
            new Phone().Run(SignIn(email) + Profile + "type \"SUMMARY\" I cook on Sundays\ntap \"SAVE\"\n");
            Assert.Equal("I cook on Sundays", (await new GroupService().GetUserInfosForGroup(topic.GroupId)).Summary);
        }

        [Fact]
        public async Task FeedbackIsPostedToTheForumButNotWhenBlank()
        {
            var email = Env.NewEmail();
            await Owner(email);
            using var client = new HttpClient();
            // Reads the forum's "latest_posts" array from the server as JSON.
            async Task<JArray> Posts() => (JArray)JObject.Parse(await client.GetStringAsync(Env.Url.TrimEnd('/') + "/forum/posts.json"))["latest_posts"];
            var before = (await Posts()).Count;
            var send = "tap \"SEND_FEEDBACK_TITLE\"\n";
            // The feedback entry is tapped twice before any content is typed; after content is
            // typed, "tap 3" and a final tap follow. Only one post may come of all this.
            var shown = new Phone().Run(SignIn(email) + Profile + "tap \"SETTINGS_TAB\"\n" + send + send + "type \"FEEDBACK_CONTENT\" Lovely app, thanks\ntap 3\n" + send);
            var posts = await Posts();
            Assert.Equal(before + 1, posts.Count);
            // The new post is expected at index "before", so it is appended after the existing
            // ones.
            Assert.StartsWith(":smile: App feedback", (string)posts[before]["title"]);
            Assert.Contains(">Lovely app, thanks", (string)posts[before]["raw"]);
            // The thanks toast is searched only after the last feedback tap, using an ordinal
            // search.
            Assert.Contains("[toast] THX_FEEDBACK", shown.Substring(shown.LastIndexOf("> " + send, StringComparison.Ordinal)));
        }

        [Fact]
        public async Task ContactsShowTheMembersPresenceAndATapOpensTheChatRoom()
        {
            var second = Env.NewEmail();
            // The token is kept so the test can act as the second member later.
            var secondToken = await Env.SignUpAsync(second);
            var email = Env.NewEmail();
            var topic = await Owner(email);
            Assert.True(await new TopicService().InviteUserOnTopic(topic.Id, new[] { second }, true));
            var work = await new TopicService().CreateTopic((await new GroupService().CreateGroup("Work", GroupKind.family)).Id, "Desk", false);
            await new TopicService().CreateTopic(work.GroupId, "Plan", false);
            Assert.True(await new TopicService().InviteUserOnTopic(work.Id, new[] { second }, true));
            // Switches the session to the second member, so GetUserInfosForGroup returns that
            // member's record in Work, whose Id appears in the chat room URL.
            Env.Use(secondToken);
            var member = await new GroupService().GetUserInfosForGroup(work.GroupId);

            // The second member is online before the first one's device starts; the panel stays selected while the group changes.
            using var socket = new ClientWebSocket();
            // The socket stays open for the whole run, so the second member is connected when the
            // contacts panel loads and is expected to show as Available.
            await socket.ConnectAsync(new Uri(Env.Url.Replace("http", "ws").TrimEnd('/') + "/ws/?access_token=" + secondToken), CancellationToken.None);
            // After the contacts panel shows, MORE_GROUPS and "tap 3" switch to Work. Reopening
            // the menu must show the panel again; "[item 2]" opens the chat, and the topics panel
            // then opens Plan.
            var shown = new Phone().Run(SignIn(email) + "tap \"NavigationMenu\"\ntap \"CONTACTS\"\nwait \"Available\"\ntap \"MORE_GROUPS\"\ntap 3\nwait \"Desk\"\ntap \"NavigationMenu\"\nwait \"Available\"\ntap \"[item 2]\"\n"
                + "tap \"NavigationMenu\"\ntap \"TOPICS\"\ntap \"Grid: Plan\"\nwait \"BoxView: Plan\"\n");

            // The displayed name is the first name SignUpAsync registers, followed by the
            // upper-cased local part of the e-mail.
            var name = "Ann " + second.Split('@')[0].ToUpper();
            Assert.Matches(Regex.Escape(name) + @"\s+Available", Screen(shown, "wait \"Available\""));
            // Phone.After returns the last "wait Available" screen, after the group switch, where
            // Work must come before the member.
            Assert.Matches("Work[\\s\\S]*" + Regex.Escape(name) + @"\s+Available", Phone.After(shown, "wait \"Available\""));
            var chat = Screen(shown, "tap \"[item 2]\"");
            Assert.Contains("> NavigationPage > ChatroomPage ==", chat);
            Assert.Contains(name, chat);
            Assert.Contains($"GET /api/chatrooms/with/{member.Id} -> 200", Env.Printed);
            // a topic chosen from the chat room opens its timeline
            Assert.Contains("> TimelinePage ==", Phone.After(shown, "wait \"BoxView: Plan\""));
        }
    }
}
