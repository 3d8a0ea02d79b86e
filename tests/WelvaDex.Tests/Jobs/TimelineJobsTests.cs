/*
 * Checks the timeline through LiveDevice, which keeps the device program running while the test
 * posts, edits or deletes through the services between its commands. TopicAsync signs up an
 * account with one group and one topic and leaves it as the session, so service calls act as the
 * device's own user. Until prints the screen again until its condition holds, which is how each
 * step waits for the device to catch up.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WelvaDex.Core;
using WelvaDex.Core.InternalWebsockets.Services;
using WelvaDex.Data.Api.Services;
using WelvaDex.Data.Models;
using Xunit;

namespace WelvaDex.Tests.Jobs
{
    public class TimelineJobsTests
    {
        /// <summary>
        /// A confirmed account (signed in on the test's session) with a group and one topic.
        /// </summary>
        static async Task<(Topic, string)> TopicAsync(string email)
        {
            // Each test passes its own fixed address, since the one server started by Env serves
            // every test of the run.
            var token = await Env.SignUpAsync(email);
            var group = await new GroupService().CreateGroup("Family", GroupKind.family);
            return (await new TopicService().CreateTopic(group.Id, "General", false), token);
        }

        [Fact]
        public async Task TimelineShowsMessagesAndEventsLoadsOlderPagesAndRefreshes()
        {
            var (topic, _) = await TopicAsync("tl-read@example.org");
            // 25 messages, m01 to m25 through the 00 format; m01 showing next to the
            // topic-creation event means an older page was loaded, which the Loading line
            // confirms.
            for (var i = 1; i <= 25; i++)
                await new TimelineService().PostMessage(topic.Id, $"m{i:00}");
            using (var device = new LiveDevice(new Phone(), "tl-read@example.org"))
            {
                device.Until(s => s.Contains("TODAY") && s.Contains("m25") && s.Contains("m01") && s.Contains("EVENT_CURRENT_USER_CREATE_TOPIC"));
                Assert.Contains("Loading previous messages", device.Printed);
                await new TimelineService().PostMessage(topic.Id, "late news");
                // Posted while the device runs; sleep then resume must reload the timeline and
                // show it.
                device.Send("sleep\nresume");
                device.Until(s => s.Contains("late news") && s.Contains("m25"));
                await new TimelineService().PostMessage(topic.Id, "pulled news");
                // This next message appears only through the pull refresh.
                device.Send("tap \"[pull]\"");
                device.Until(s => s.Contains("pulled news"));
            }
        }

        [Fact]
        public async Task TypedMessageIsPostedAndABlankOneIsNot()
        {
            var (topic, _) = await TopicAsync("tl-post@example.org");
            using (var device = new LiveDevice(new Phone(), "tl-post@example.org"))
            {
                // The first send has an empty field, so only the two typed messages may reach the
                // server.
                device.Send("type \"WRITE_SOMETHING\"\ntap \"PaperPlane\"\ntype \"WRITE_SOMETHING\" Hello world\ntap \"PaperPlane\"\ntype \"WRITE_SOMETHING\" Second one\ntap \"PaperPlane\"");
                device.Until(s => s.Contains("Second one") && s.Contains("Hello world"));
                Assert.DoesNotContain("SpeechConnexionInitializingPopup", device.Printed);
                // No popup of the speech connection, and no output line starting with "! ".
                Assert.DoesNotContain("\n! ", device.Printed);
            }
            // The server lists messages newest first, so exactly these two in this order.
            Assert.Equal(new[] { "Second one", "Hello world" }, (await new TimelineService().GetMessages(topic.Id)).Rows.Select(m => m.Content));
        }

        [Fact]
        public async Task AttachedPictureIsPostedAndItsImageLoads()
        {
            var (topic, _) = await TopicAsync("tl-pic@example.org");
            using (var device = new LiveDevice(new Phone(), "tl-pic@example.org"))
            {
                // The line after Gallery is the file path the picker reads.
                device.Send("tap \"Clip\"\ntap \"Gallery\"\n" + Path.Combine(AppContext.BaseDirectory, "Placeholder.png"));
                device.Until(s => s.Contains("[tap] StackLayout: Ann TL-PIC"));
                var picture = Assert.Single((await new TimelineService().GetMessages(topic.Id)).Rows).Attachment;
                // The condition ignores the screen and reads the server's output, waiting for the
                // attachment's GET answered with 200.
                device.Until(s => Env.Printed.Contains($"GET /api/{picture.URL} -> 200"));
            }
        }

        [Fact]
        public async Task OwnMessageIsEdited()
        {
            var (topic, _) = await TopicAsync("tl-edit@example.org");
            var message = await new TimelineService().PostMessage(topic.Id, "first try");
            using (var device = new LiveDevice(new Phone(), "tl-edit@example.org"))
            {
                device.Send("hold \"first try\"\ntap \"EDIT_MESSAGE_ACTION\"\ntype 1 second try\ntap \"EDIT_MESSAGE_BUTTON\"");
                // EDITED_MSG marks the changed message once the timeline is back.
                device.Until(s => s.Contains("EDITED_MSG") && s.Contains("TimelinePage"));
            }
            Assert.Equal("second try", (await new TimelineService().GetMessage(message.Id)).Content);
        }

        [Fact]
        public async Task OwnMessageIsDeletedOnceConfirmed()
        {
            var (topic, _) = await TopicAsync("tl-del@example.org");
            var message = await new TimelineService().PostMessage(topic.Id, "to delete");
            using (var device = new LiveDevice(new Phone(), "tl-del@example.org"))
            {
                // The first delete is backed out of at the confirmation, so the message stays and
                // the server has not deleted it.
                device.Send("hold \"to delete\"\ntap \"DELETE_MESSAGE_ACTION\"\nback");
                device.Until(s => s.Contains("TimelinePage") && s.Contains("to delete"));
                Assert.False((await new TimelineService().GetMessage(message.Id)).Deleted);
                // Confirmed with I_AM_SURE this time; the message leaves the screen.
                device.Send("hold \"to delete\"\ntap \"DELETE_MESSAGE_ACTION\"\ntap \"I_AM_SURE\"");
                device.Until(s => s.Contains("TimelinePage") && !s.Contains("to delete"));
                await new TimelineService().PostMessage(topic.Id, "after the deletion");
                // A reload after sleep and resume must show the new message and still omit the
                // deleted one.
                device.Send("sleep\nresume");
                device.Until(s => s.Contains("after the deletion") && !s.Contains("to delete"));
            }
            Assert.True((await new TimelineService().GetMessage(message.Id)).Deleted);
        }

        [Fact]
        public async Task OwnMessageIsCopiedAndShared()
        {
            var (topic, _) = await TopicAsync("tl-copy@example.org");
            await new TimelineService().PostMessage(topic.Id, "pass it on");
            using (var device = new LiveDevice(new Phone(), "tl-copy@example.org"))
            {
                device.Send("hold \"pass it on\"\ntap \"Copy\"\nhold \"pass it on\"\ntap \"SHARE_MESSAGE_ACTION\"");
                // The clipboard and share lines are searched in all the device printed, not in the
                // screen the condition receives.
                device.Until(s => device.Printed.Contains("[clipboard] pass it on") && device.Printed.Contains("[share] pass it on"));
            }
        }

        [Fact]
        public async Task PictureIsViewedAndSavedInTheGallery()
        {
            var (topic, _) = await TopicAsync("tl-view@example.org");
            // Posted as photo.png, the name the saved file takes under the phone's Pictures
            // folder.
            await new TimelineService().PostFile(topic.Id, File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Placeholder.png")), "photo.png");
            var phone = new Phone();
            using (var device = new LiveDevice(phone, "tl-view@example.org"))
            {
                device.Send("tap \"(icon Image)\"");
                device.Until(s => s.Contains("== popup ReviewMediaImagePopup"));
                device.Send("tap \"Download\"");
                device.Until(s => device.Printed.Contains("PICTURE_SAVED_IN_GALLERY"));
            }
            // Checked after the device has ended, in this phone's data directory.
            Assert.True(new FileInfo(Path.Combine(phone.Data, "Pictures", "photo.png")).Length > 0);
        }

        [Fact]
        public async Task SecondUserIsSeenConnectedAndTheirMessagesArriveChangeAndVanishLive()
        {
            var (topic, alice) = await TopicAsync("tl-live-a@example.org");
            var bob = await Env.SignUpAsync("tl-live-b@example.org");
            // The second sign-up made that account the session; the owner's token is restored to
            // send the invitation.
            Env.Use(alice);
            Assert.True(await new TopicService().InviteUserOnTopic(topic.Id, new[] { "tl-live-b@example.org" }, false));

            using (var device = new LiveDevice(new Phone(), "tl-live-a@example.org"))
            {
                // Waits for the topic's page, with TOPIC_ONLY_ONE on it, before the second account
                // joins.
                device.Until(s => s.Contains("TOPIC_ONLY_ONE"));
                Env.Use(bob);
                // The session now acts as the second account; its websocket client is closed
                // before that and again in finally, after the last step.
                Session.Current.InternalWebsocketClient.CloseConnection();
                try
                {
                    // Once the second account makes this topic its current one, the device's
                    // header names it.
                    await UserSevice.SetCurrentTopicAsync(topic.Id);
                    device.Until(s => s.Contains("CURRENT_UPPER_TOPIC_HEADER, Ann tl-live-b"));
                    var message = await new TimelineService().PostMessage(topic.Id, "hi from bob");
                    // Each change by the second account must reach the running device with no
                    // refresh command.
                    device.Until(s => s.Contains("hi from bob"));
                    await new TimelineService().EditMessage(message.Id, "bob edited");
                    device.Until(s => s.Contains("bob edited"));
                    await new TimelineService().Remove(message.Id);
                    device.Until(s => !s.Contains("bob edited"));
                }
                finally
                {
                    Session.Current.InternalWebsocketClient.CloseConnection();
                }
            }
        }
    }
}
