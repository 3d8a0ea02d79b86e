/*
 * Checks topic features through the device program. SetUpAsync signs up the members and then the
 * owner, and creates the group and its first topic as the owner. Because SignUpAsync makes each
 * new token the session's, tests call Env.Use(Token(...)) to act as another user before calling
 * TopicService. A script then runs on a fresh Phone, and assertions read the screen after a given
 * command line, the server log in Env.Printed, or topics read back through the service. Two tests
 * use LiveDevice so the server data can change while the device has a topic open.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WelvaDex.Data.Api.Services;
using WelvaDex.Data.Models;
using Xunit;

namespace WelvaDex.Tests.Jobs
{
    /// <summary>
    /// Topic jobs (browse, open, create, details, join, leave, edit, members, invitations) through
    /// the device program; the data is set up with the WelvaDex.Data.Api services as the users concerned.
    /// </summary>
    public class TopicJobsTests
    {

        /// <summary>
        /// Alice's group with her topic "Holidays", the others signed up and invited to it as members;
        /// the session is Alice's at the end.
        /// </summary>
        static async Task<(Group Group, Topic Topic)> SetUpAsync(string alice, params string[] members)
        {
            // Members sign up first, each taking the session in turn.
            foreach (var member in members)
                await Env.SignUpAsync(member);
            // The owner signs up last, so the session is the owner's when the group and topic are
            // created and the invitations are sent.
            await Env.SignUpAsync(alice);
            var group = await new GroupService().CreateGroup("Smiths", GroupKind.family);
            var topic = await new TopicService().CreateTopic(group.Id, "Holidays", false);
            // With no members, the invitation call is skipped.
            if (members.Any())
                await new TopicService().InviteUserOnTopic(topic.Id, members, false);
            return (group, topic);
        }

        /// <summary>
        /// First launch, sign-in with the password, the only group: the timeline of its first topic.
        /// </summary>
        static string SignIn(string email) => Phone.SignIn(email, "1");

        /// <summary>
        /// What the device printed for the last run of this whole command line.
        /// </summary>
        static string After(string shown, string command) => Phone.After(shown, command + "\n");

        /// <summary>
        /// Keeps the text before the first "-- TimelinePage" marker; Split returns the whole text
        /// when the marker is absent.
        /// </summary>
        static string Menu(string shown) => shown.Split("-- TimelinePage")[0];

        /// <summary>
        /// Signs in again with the default password from Env.SignUpAsync and blocks on the result.
        /// The session is unchanged until the token is passed to Env.Use.
        /// </summary>
        static string Token(string email) => new AuthService().TryAuthorizeAsync(email, "secret-1").Result.Token;

        [Fact]
        public async Task TopicListIsSearchedAndShowsAllTopicsOnToggle()
        {
            var alice = Env.NewEmail("alice-");
            var bob = Env.NewEmail("bob-");
            var (group, _) = await SetUpAsync(alice, bob);
            // Cooking is created as bob, so alice is not in it and it shows only once the topic
            // list stops being limited to followed topics.
            Env.Use(Token(bob));
            await new TopicService().CreateTopic(group.Id, "Cooking", false);

            // "tap 1" is the menu icon, the first tappable element on the timeline. A search for
            // "HOL" must still find Holidays, and a type command with no text clears the field.
            var shown = new Phone().Run(SignIn(alice) + "tap 1\ntype \"SEARCH_TOPIC\" HOL\ntype \"SEARCH_TOPIC\" xyz\ntype \"SEARCH_TOPIC\"\ntap \"Followed topics\"\n");
            Assert.Contains("Holidays", Menu(After(shown, "type \"SEARCH_TOPIC\" HOL")));
            Assert.DoesNotContain("Holidays", Menu(After(shown, "type \"SEARCH_TOPIC\" xyz")));
            // After appends "\n" to the command, so only the command with no text matches; the HOL
            // and xyz lines do not start that way.
            Assert.DoesNotContain("Cooking", After(shown, "type \"SEARCH_TOPIC\""));
            Assert.Contains("Cooking", After(shown, "tap \"Followed topics\""));
        }

        [Fact]
        public async Task AnotherTopicIsOpenedFromTheList()
        {
            var alice = Env.NewEmail("alice-");
            var (group, _) = await SetUpAsync(alice);
            await new TopicService().CreateTopic(group.Id, "Recipes", false);

            var shown = new Phone().Run(SignIn(alice) + "tap 1\ntap \"Recipes\"\n");
            // The opened timeline must list the menu icon as element 1 with Recipes just under it.
            Assert.Contains("TimelinePage ==\n       (icon NavigationMenu)\n  1.   [tap] BoxView: (icon NavigationMenu)\n       Recipes", After(shown, "tap \"Recipes\""));
        }

        [Fact]
        public async Task TopicIsCreatedFromTheMenuWithFiftyCharactersAtMostAndMembersInvited()
        {
            var alice = Env.NewEmail("alice-");
            var erin = Env.NewEmail("erin-");
            var (group, _) = await SetUpAsync(alice);
            var name = "Recipes and other things to cook on the weekend, for all";

            // The name has 56 characters. "type 1" fills the first field, "tap 2" goes on to
            // TopicInvitePage, and erin is added by e-mail before "Invite now".
            var shown = new Phone().Run(SignIn(alice) + $"tap 1\ntap \"BoxView: (icon Plus)\"\ntype 1 {name}\ntap 2\ntap \"Email\"\ntype \"LOGIN_EMAIL\" {erin}\ntap \"PlusCircle\"\ntap \"Invite now\"\n");
            Assert.Contains("== TopicInvitePage", After(shown, "tap 2"));
            var topic = (await new TopicService().GetGroupTopics(group.Id)).Single(t => t.Name != "Holidays");
            // Only the first 50 characters are kept, so the name must end in "weekend, f".
            Assert.Equal(name.Substring(0, 50), topic.Name);
            // erin never signed up, yet the invitation by address must still be logged.
            Assert.Contains($"invited {erin} to topic #{topic.Id}\n", Env.Printed);
        }

        [Fact]
        public async Task TopicDetailsShowItsOwnersAndMembers()
        {
            var alice = Env.NewEmail("alice-");
            var (_, topic) = await SetUpAsync(alice, Env.NewEmail("bob-"));
            await new TopicService().UpdateSummary(topic.Id, "Where we go");

            // Tapping the topic's header on its timeline opens TopicDetails.
            var shown = After(new Phone().Run(SignIn(alice) + "tap \"BoxView: Holidays\"\n"), "tap \"BoxView: Holidays\"");
            // Requires this order: the name, the quoted summary, the leaders with alice
            // upper-cased, and the member count 2 followed by bob.
            Assert.Matches(@"== TopicDetails ==[\s\S]*Holidays[\s\S]*""Where we go""[\s\S]*TOPIC_LEADERS[\s\S]*ALICE[\s\S]*TOPIC_MEMBERS\s*\(2\)[\s\S]*BOB", shown);
        }

        [Fact]
        public async Task TopicIsJoinedFromItsTimeline()
        {
            var alice = Env.NewEmail("alice-");
            var bob = Env.NewEmail("bob-");
            var (group, _) = await SetUpAsync(alice, bob);
            Env.Use(Token(bob));
            var cooking = await new TopicService().CreateTopic(group.Id, "Cooking", false);

            // alice lists all topics and opens Cooking, where the eye item is shown. She taps it,
            // closes what it opens, then joins.
            var shown = new Phone().Run(SignIn(alice) + "tap 1\ntap \"Followed topics\"\ntap \"Cooking\"\ntap \"Cooking (icon Eye)\"\ntap \"CLOSE\"\ntap \"TOPIC_JOIN_NOW\"\ntap \"BoxView: Cooking\"\n");
            Assert.Contains("EVENT_CURRENT_USER_JOIN_TOPIC", After(shown, "tap \"TOPIC_JOIN_NOW\""));
            // Once alice has joined, the eye marker must be gone.
            Assert.DoesNotContain("(icon Eye)", After(shown, "tap \"TOPIC_JOIN_NOW\""));
            Assert.Matches(@"TOPIC_MEMBERS\s*\(2\)[\s\S]*ALICE", After(shown, "tap \"BoxView: Cooking\""));
            Assert.Contains($"{alice} joined topic #{cooking.Id}\n", Env.Printed);
        }

        [Fact]
        public async Task TopicIsLeftAfterConfirmationForAnotherTopicButNotByItsSoleOwner()
        {
            var bob = Env.NewEmail("bob-");
            var (group, topic) = await SetUpAsync(Env.NewEmail("alice-"), bob);
            Env.Use(Token(bob));
            // bob creates Cooking, so he is its only owner.
            await new TopicService().CreateTopic(group.Id, "Cooking", false);

            var shown = new Phone().Run(SignIn(bob) + "tap \"BoxView: Holidays\"\ntap \"TOPIC_LEAVE\"\ntap \"I_AM_SURE\"\ntap \"BoxView: Cooking\"\n");
            Assert.Contains("== dialog: REALLY_LEAVE_TOPIC", After(shown, "tap \"TOPIC_LEAVE\""));
            // After leaving Holidays, bob's device must move to Cooking, his remaining topic.
            Assert.Contains("BoxView: Cooking", After(shown, "tap \"I_AM_SURE\""));
            Assert.Contains($"{bob} left topic #{topic.Id}\n", Env.Printed);
            // Cooking's details must offer no TOPIC_LEAVE for its sole owner.
            Assert.DoesNotContain("TOPIC_LEAVE", After(shown, "tap \"BoxView: Cooking\""));
        }

        [Fact]
        public async Task LeavingOrReloadingATopicDeletedMeanwhileShowsTheTimelineAndTheError()
        {
            var bob = Env.NewEmail("bob-");
            var (_, topic) = await SetUpAsync(Env.NewEmail("alice-"), bob);

            // The LiveDevice signs bob in and opens his first group's timeline before returning.
            using (var device = new LiveDevice(new Phone(), bob))
            {
                device.Send("tap \"BoxView: Holidays\"");
                device.Until(s => s.Contains("TOPIC_LEAVE"));
                // Removed as alice, the current session, while bob's device still shows the
                // topic's details.
                await new TopicService().RemoveTopic(topic.Id);
                device.Send("tap \"TOPIC_LEAVE\"\ntap \"I_AM_SURE\"");
                // Waits for the timeline with no BusyPopup left, so the next pull is not swallowed
                // by a pending call.
                device.Until(s => s.Contains("TimelinePage ==") && !s.Contains("BusyPopup"));
                device.Send("tap \"[pull]\"");
                // Checks the whole output rather than the shown screen, since the toast is printed
                // as a line and not as part of a screen.
                device.Until(s => device.Printed.Contains("[toast] UNABLE_CONNECT_TOPIC / ERROR_OCCURED"));
            }
        }

        [Fact]
        public async Task LeavingTheLastTopicOpensTheGroupSelector()
        {
            var bob = Env.NewEmail("bob-");
            await SetUpAsync(Env.NewEmail("alice-"), bob);

            var shown = new Phone().Run(SignIn(bob) + "tap \"BoxView: Holidays\"\ntap \"TOPIC_LEAVE\"\ntap \"I_AM_SURE\"\n");
            // Holidays is bob's only topic, so leaving it sends the device to the group selector.
            Assert.Contains("== NavigationPage > GroupSelectorPage", After(shown, "tap \"I_AM_SURE\""));
        }

        [Fact]
        public async Task TopicIsRenamed()
        {
            var alice = Env.NewEmail("alice-");
            var (_, topic) = await SetUpAsync(alice);

            // PencilAlt opens the name editor, "type 1" replaces the first field, and EDIT saves.
            var shown = new Phone().Run(SignIn(alice) + "tap \"BoxView: Holidays\"\ntap \"PencilAlt\"\ntype 1 Summer holidays\ntap \"EDIT\"\n");
            Assert.Contains("Summer holidays", After(shown, "tap \"EDIT\""));
            Assert.Equal("Summer holidays", (await new TopicService().GetTopic(topic.Id)).Name);
        }

        [Fact]
        public async Task TopicSummaryIsSaved()
        {
            var alice = Env.NewEmail("alice-");
            var (_, topic) = await SetUpAsync(alice);

            new Phone().Run(SignIn(alice) + "tap \"BoxView: Holidays\"\ntype \"TOPIC_SUMMARY\" Where we go\ntap \"SAVE\"\n");
            Assert.Equal("Where we go", (await new TopicService().GetTopic(topic.Id)).Summary);
        }

        [Fact]
        public async Task TopicIsMadePrivateThenPublic()
        {
            var alice = Env.NewEmail("alice-");
            var (_, topic) = await SetUpAsync(alice);

            // The first tap switches private on and "show" prints that state. After returns the
            // last "tap TOPIC_PRIVATE" screen, the one after the second tap.
            var shown = new Phone().Run(SignIn(alice) + "tap \"BoxView: Holidays\"\ntap \"TOPIC_PRIVATE\"\nshow\ntap \"TOPIC_PRIVATE\"\n");
            Assert.Contains("[switch] on", After(shown, "show"));
            Assert.Contains("[switch] off", After(shown, "tap \"TOPIC_PRIVATE\""));
            Assert.False((await new TopicService().GetTopic(topic.Id)).Locked);
        }

        [Fact]
        public async Task TopicPictureIsUploadedThenRemoved()
        {
            var alice = Env.NewEmail("alice-");
            var (_, topic) = await SetUpAsync(alice);

            var shown = new Phone().Run(SignIn(alice) + $"tap \"BoxView: Holidays\"\ntap \"Camera\"\ntap \"Gallery\"\n{Path.Combine(AppContext.BaseDirectory, "Placeholder.png")}\nwait \"(icon Trash)\"\ntap \"Trash\"\n");
            Assert.Contains("(icon Trash)", After(shown, "wait \"(icon Trash)\""));
            Assert.DoesNotContain("(icon Trash)", After(shown, "tap \"Trash\""));
            // The "picture set" line must be followed directly by the PUT request's log line.
            Assert.Contains($"topic #{topic.Id} picture set\n[http] PUT /api/topics/{topic.Id}/picture -> 200", Env.Printed);
            Assert.Contains($"topic #{topic.Id} picture removed\n", Env.Printed);
        }

        [Fact]
        public async Task MemberIsPromotedThenDemotedWhileAnotherOwnerRemains()
        {
            var alice = Env.NewEmail("alice-");
            var bob = Env.NewEmail("bob-");
            var (_, topic) = await SetUpAsync(alice, bob);

            // After "Crown", bob must be listed among the leaders, with element 13 as a user icon
            // before TOPIC_MEMBERS; "tap 13" acts on that element.
            var shown = new Phone().Run(SignIn(alice) + "tap \"BoxView: Holidays\"\ntap \"Crown\"\ntap 13\n");
            Assert.Matches(@"TOPIC_LEADERS[\s\S]*BOB[\s\S]*13\.     \[tap\] GradientCircle: \(icon User\)[\s\S]*TOPIC_MEMBERS", After(shown, "tap \"Crown\""));
            Assert.DoesNotContain("(icon User)", After(shown, "tap 13"));
            // Every entry in the topic's Users, read through the service, must belong to bob.
            Assert.All((await new TopicService().GetTopic(topic.Id)).Users, u => Assert.Equal(bob, u.GroupUser.Upper.Email));
        }

        [Fact]
        public async Task MemberIsRemovedAfterConfirmation()
        {
            var alice = Env.NewEmail("alice-");
            var bob = Env.NewEmail("bob-");
            var (_, topic) = await SetUpAsync(alice, bob);

            // The trash circle beside a member opens a confirmation dialog, and I_AM_SURE confirms
            // it.
            var shown = new Phone().Run(SignIn(alice) + "tap \"BoxView: Holidays\"\ntap \"GradientCircle: (icon Trash)\"\ntap \"I_AM_SURE\"\n");
            Assert.Contains("== dialog: TOPIC_REMOVE_VALIDATION", After(shown, "tap \"GradientCircle: (icon Trash)\""));
            Assert.DoesNotContain("BOB", After(shown, "tap \"I_AM_SURE\""));
            Assert.Contains($"{bob} removed from topic #{topic.Id}\n", Env.Printed);
        }

        [Fact]
        public async Task OwnersAreInvitedByEmailGroupMemberAndPhoneContact()
        {
            var alice = Env.NewEmail("alice-");
            var (bob, dave, erin) = (Env.NewEmail("bob-"), Env.NewEmail("dave-"), Env.NewEmail("erin-"));
            var (group, topic) = await SetUpAsync(alice);
            // This sign-up makes bob's token the session's, so alice's session is restored before
            // Cooking is created and bob is invited to it; bob then shares the group but is not in
            // Holidays.
            await Env.SignUpAsync(bob);
            Env.Use(Token(alice));
            await new TopicService().InviteUserOnTopic((await new TopicService().CreateTopic(group.Id, "Cooking", false)).Id, new[] { bob }, false);
            var phone = new Phone();
            // The data directory is made before the first run so contacts.json is in place; the
            // second contact has no e-mail.
            Directory.CreateDirectory(phone.Data);
            File.WriteAllText(Path.Combine(phone.Data, "contacts.json"), $"[{{\"FirstName\":\"Dave\",\"LastName\":\"Doe\",\"Email\":\"{dave}\"}},{{\"FirstName\":\"No\",\"LastName\":\"Mail\"}}]");

            // "tap 8" and the first "BoxView: (NControlView)" lead to the invite page. A malformed
            // address and then erin upper-cased are added by e-mail, and dave is picked from the
            // contacts.
            var shown = phone.Run(SignIn(alice) + $"tap \"BoxView: Holidays\"\ntap 8\ntap \"BoxView: (NControlView)\"\ntap \"Email\"\ntype \"LOGIN_EMAIL\" not-an-email\ntap \"PlusCircle\"\ntype \"LOGIN_EMAIL\" {erin.ToUpper()}\ntap \"PlusCircle\"\ntap \"Contacts\"\ntap \"BoxView: (NControlView)\"\ntap \"Invite now\"\n");
            // Phone.After returns the screen after the last PlusCircle tap, which follows the
            // upper-cased address.
            Assert.Contains("Invalid email address", After(shown, "tap \"PlusCircle\""));
            Assert.DoesNotContain("Mail", After(shown, "tap \"Contacts\""));
            // Env.NewEmail yields only lower-case characters, so erin must be logged in that form
            // even though the address was typed upper-cased.
            foreach (var email in new[] { bob, dave, erin })
                Assert.Contains($"invited {email} to topic #{topic.Id} as owner\n", Env.Printed);
        }

        [Fact]
        public async Task RemovedMemberIsToldAndLeavesTheTopic()
        {
            var bob = Env.NewEmail("bob-");
            var (group, _) = await SetUpAsync(Env.NewEmail("alice-"), bob);
            var (cooking, recipes) = (await new TopicService().CreateTopic(group.Id, "Cooking", false), await new TopicService().CreateTopic(group.Id, "Recipes", false));
            foreach (var t in new[] { cooking, recipes })
                await new TopicService().InviteUserOnTopic(t.Id, new[] { bob }, false);
            // Finds bob's membership entry in the topic's Users and removes it by that entry's Id,
            // not by the topic's Id.
            async Task Remove(Topic t) => await new TopicService().RemoveUserFromTopic((await new TopicService().GetTopic(t.Id)).Users.Single(u => u.GroupUser.Upper.Email == bob).Id);

            // Removed from Recipes while in Holidays (its menu listing it), then from Cooking while in it (back to Holidays).
            var (listed, inTopic) = ($"GET /api/topics/group/{group.Id} -> 200", $"[ws] {bob}: UserService.SetCurrentTopic");
            // The same log line, narrowed to the one naming Cooking as bob's current topic.
            var inCooking = inTopic + $" {{\"CurrentTopicId\":{cooking.Id}}}";
            using (var device = new LiveDevice(new Phone(), bob))
            {
                device.Send("tap \"NavigationMenu\"");
                // Waits until the menu lists Recipes and the server has logged bob's device
                // setting its current topic.
                device.Until(s => Menu(s).Contains("Grid: Recipes") && Env.Printed.Contains(inTopic));
                await Remove(recipes);
                // After the removal, the open menu must refresh to list Cooking without Recipes.
                device.Until(s => Menu(s).Contains("Grid: Cooking") && !Menu(s).Contains("Recipes"));
                device.Send("tap \"Grid: Cooking\"");
                // once Cooking is open and the menu has listed the topics again
                while (!Env.Printed.Contains(inCooking) || Env.Printed.IndexOf(listed, Env.Printed.IndexOf(inCooking)) < 0)
                    await Task.Delay(100);
                // Removed only once the device is in Cooking and has fetched the topic list again,
                // so the removal hits the open topic.
                await Remove(cooking);
                device.Until(s => s.Contains("== popup UpperRemovedFromTopicPopup"));
                device.Send("tap \"OK\"\ntap \"NavigationMenu\"");
                // After the popup, the device returns to Holidays, and the menu must no longer
                // list Cooking.
                device.Until(s => Menu(s).Contains("Holidays") && !Menu(s).Contains("Cooking"));
            }
        }
    }
}
