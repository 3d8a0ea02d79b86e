/*
 * Gives each test two accounts and a set of notifications, then drives the device program's menu,
 * notification panel and push handling and compares them with the server's list. WorldAsync ends
 * with the device's user as the session, so ServerAsync, PushAsync and direct service calls act on
 * that user's notifications. The server lists them newest first: the message in Plans, then the
 * invitations to Ideas and to Plans.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WelvaDex.Data.Api.Services;
using WelvaDex.Data.Models;
using Xunit;

namespace WelvaDex.Tests.Jobs
{
    /// <summary>
    /// Notifications and push, through the device program. The device's user has a
    /// group "Home" (topic Kitchen) and is invited by another user to the topics Plans and Ideas
    /// of the group "Work", where that user then posts "Hello there".
    /// </summary>
    public class NotificationJobsTests
    {
        class World
        {
            public string Me, Token;
            public long Plans;

            public string SignIn(string group = "1") => Phone.SignIn(Me, group);
        }

        static async Task<World> WorldAsync()
        {
            var world = new World { Me = Env.NewEmail("n") };
            world.Token = await Env.SignUpAsync(world.Me);
            await new UppperService().InitializeAccount();
            await new TopicService().CreateTopic((await new GroupService().CreateGroup("Home", GroupKind.family)).Id, "Kitchen", false);
            // From here the session is the other account, which owns Work, invites the device's
            // user and posts the message.
            await Env.SignUpAsync(Env.NewEmail("o"));
            await new UppperService().InitializeAccount();
            var work = (await new GroupService().CreateGroup("Work", GroupKind.business)).Id;
            foreach (var name in new[] { "Plans", "Ideas" })
            {
                var topic = await new TopicService().CreateTopic(work, name, false);
                await new TopicService().InviteUserOnTopic(topic.Id, new[] { world.Me }, false);
                // Only the first topic, Plans, is stored: once set, the id is kept through Ideas.
                world.Plans = world.Plans == 0 ? topic.Id : world.Plans;
            }
            await new TimelineService().PostMessage(world.Plans, "Hello there");
            Env.Use(world.Token);
            return world;
        }

        /// <summary>
        /// The device's user's notifications on the server, read ones marked "*".
        /// </summary>
        static async Task<string> ServerAsync(World world)
        {
            Env.Use(world.Token);
            // Each notification becomes its last word, prefixed with * when read; a fresh world
            // gives there|Ideas|Plans.
            return string.Join("|", (await new NotificationService().GetAllNotificationsAsync()).Select(n => (n.Read ? "*" : "") + n.Message.Split(' ').Last()));
        }

        /// <summary>
        /// The push of the message's notification (or of another one, titled with its topic), as
        /// its data comes from the server.
        /// </summary>
        static async Task<string> PushAsync(string topic = "Plans", int notification = 0) =>
            $"{{\"title\":\"{topic}\",\"body\":\"Hello there\",\"talsavex\":{{\"data\":{(await new NotificationService().GetAllNotificationsAsync()).ElementAt(notification).Data}}}}}";

        [Fact]
        public async Task TheMenuListsTheNotificationsWithUnreadMarks()
        {
            var world = await WorldAsync();
            var output = new Phone().Run(world.SignIn() + "tap \"NavigationMenu\"\ntap \"NOTIFICATIONS\"\n");
            // The only tap 1 here is the selector's; the screen it opens shows the unread dot just
            // above item 1, the menu icon.
            Assert.Contains("(dot)\n  1.   [tap] BoxView: (icon NavigationMenu)", Phone.After(output, "tap 1"));
            var panel = Phone.After(output, "tap \"NOTIFICATIONS\"");
            // [^$]* spans any text, line breaks included; entries run newest first, the first two
            // with a UiCheck on their line, and the dot precedes NOTIFICATIONS.
            Assert.Matches("MORE_GROUPS[^$]*in Plans: Hello there[^\n]*UiCheck[^$]*invited you to Ideas[^\n]*UiCheck[^$]*invited you to Plans[^$]*\\(dot\\)\n *NOTIFICATIONS", panel);
        }

        [Fact]
        public async Task OpeningANotificationSwitchesToItsGroupAndTopicAndReadsIt()
        {
            var world = await WorldAsync();
            // The second tap 1 opens the menu from the timeline; it lists Kitchen, the topic of
            // Home, the group opened first.
            var output = new Phone().Run(world.SignIn() + "tap 1\ntap \"NOTIFICATIONS\"\ntap \"Hello there\"\n");
            Assert.Contains("Kitchen", Phone.After(output, "tap 1"));
            Assert.Matches("Plans[^$]*Hello there", Phone.After(output, "tap \"Hello"));
            // Opening the message read it and also the invitation to Plans, its topic; the Ideas
            // invitation stays unread.
            Assert.Equal("*there|Ideas|*Plans", await ServerAsync(world));
        }

        [Fact]
        public async Task OneNotificationIsReadThenATopicOpenedThenAll()
        {
            var world = await WorldAsync();
            var phone = new Phone();
            // Opening Ideas from the menu reads its invitation, and the first UiCheck in the panel
            // reads the message, leaving only Plans unread.
            var output = phone.Run(world.SignIn("2") + "tap 1\ntap \"Ideas\"\ntap 1\ntap \"NOTIFICATIONS\"\ntap \"IcoFontIcon: (icon UiCheck)\"\n");
            Assert.Contains("Ideas", Phone.After(output, "tap \"Ideas"));
            Assert.Equal("*there|*Ideas|Plans", await ServerAsync(world));
            // A second Run of the same phone continues from its data; Read all marks the rest, and
            // the topics screen then has no dot.
            var topics = Phone.After(phone.Run("tap 1\ntap \"NOTIFICATIONS\"\ntap \"Read all\"\ntap \"TOPICS\"\n"), "tap \"TOPICS");
            Assert.Equal("*there|*Ideas|*Plans", await ServerAsync(world));
            Assert.DoesNotContain("(dot)", topics);
        }

        [Fact]
        public async Task OneNotificationIsDeletedThenAll()
        {
            var world = await WorldAsync();
            var phone = new Phone();
            phone.Run(world.SignIn() + "tap 1\ntap \"NOTIFICATIONS\"\ntap \"IcoFontIcon: (icon UiDelete)\"\n");
            Assert.Equal("Ideas|Plans", await ServerAsync(world));
            var cleared = Phone.After(phone.Run("tap 1\ntap \"NOTIFICATIONS\"\ntap \"Clear\"\n"), "tap \"Clear");
            Assert.Contains("Nothing to display", cleared);
            Assert.DoesNotContain("(dot)", cleared);
            Assert.Equal("", await ServerAsync(world));
        }

        [Fact]
        public async Task APushWhileTheAppRunsShowsAToastAndDotsThatOpensItsTopic()
        {
            var world = await WorldAsync();
            // Built from the message's notification first; ReadAllAsync then clears the unread
            // marks, so the menu has no dot until the push arrives.
            var push = await PushAsync();
            await new NotificationService().ReadAllAsync();
            var output = new Phone().Run(world.SignIn() + $"tap 1\npush {push}\ntap \"[toast]\"\n");
            // The device prints the push token it registered; the server's output must tie that
            // same handle to the device's user.
            var token = Regex.Match(output, @"\[push\] registered, token (\S+)").Groups[1].Value;
            Assert.Matches($"registered for {Regex.Escape(world.Me)} .*push handle {token}", Env.Printed);
            Assert.DoesNotContain("(dot)", Phone.After(output, "tap 1"));
            Assert.Matches(@"\[toast\] Plans / Hello there[^$]*\(dot\)", Phone.After(output, "push"));
            Assert.Matches("Plans[^$]*Hello there", Phone.After(output, "tap \"[toast]"));
        }

        [Fact]
        public async Task StartingFromAPushOpensItsTopic()
        {
            var world = await WorldAsync();
            var phone = new Phone();
            phone.Run(world.SignIn());
            // The first Run only signs in; this one starts the device from the push given with
            // --notification, which opens Plans and reads the message and the Plans invitation.
            var output = phone.Run("wait \"Hello there\"", "--notification", await PushAsync());
            Assert.Matches("Plans[^$]*Hello there", output);
            Assert.Equal("*there|Ideas|*Plans", await ServerAsync(world));
            // then, while asleep, pushes of Ideas and Plans in turn (with no notification to mark read first) opened
            // from the tray: each shows its topic
            var pushes = $"sleep\npush {await PushAsync("Ideas", 1)}\nsleep\npush {await PushAsync()}\n";
            // Without the NotificationId fields these pushes mark nothing read; five repeats give
            // 10 push commands alternating Ideas (notification 1, its invitation) and Plans.
            output = phone.Run(string.Concat(Enumerable.Repeat(Regex.Replace(pushes, "\"NotificationId\":\\d+,", ""), 5)));
            var opened = output.Split("\n> ").Where(p => p.StartsWith("push")).ToList();
            Assert.Equal(10, opened.Count);
            // Each push block must show the title from its own JSON as a BoxView line, with no
            // LOADING after it in that block.
            Assert.All(opened, p => Assert.Matches($"BoxView: {Regex.Match(p, "title\":\"(\\w+)").Groups[1].Value}\n(?![\\s\\S]*LOADING)", p));
        }
    }
}
