/*
 * Drives the device program through group screens with Phone scripts, then checks its output and
 * what GroupService reports. Groups and topics are made through the services, which act as whoever
 * Env signed in last, so the order of sign-ups decides who owns a group. Phone.After reads the
 * block after the last command with a given start, so a command that is repeated is checked at its
 * final use.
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
    public class GroupJobsTests
    {
        // An owner (signed in as the session) with a group of the given topics; returns the owner's e-mail and the group.
        static async Task<(string, Group)> OwnerWithGroup(string name, params string[] topics)
        {
            var email = Env.NewEmail("g");
            await Env.SignUpAsync(email);
            var group = await new GroupService().CreateGroup(name, GroupKind.family);
            foreach (var topic in topics)
                await new TopicService().CreateTopic(group.Id, topic, false);
            // Read back once the topics exist, so the returned group lists them.
            return (email, await new GroupService().GetGroup(group.Id));
        }

        [Fact]
        public async Task TheSelectorListsTheGroupsAPullRefreshesThemAndATileOpensItsTimeline()
        {
            var (alice, _) = await OwnerWithGroup("Smiths", "Holidays");
            var phone = new Phone();
            // Signing in without choosing a group stops at the selector; the session is still the
            // owner's, so the next group is made while the device already shows its list.
            Assert.Contains("== GroupSelectorPage ==", Phone.After(phone.Run(Phone.SignIn(alice)), "tap \"LOGIN_SIGNIN_BUTTON\""));
            var acme = await new GroupService().CreateGroup("Acme", GroupKind.business);
            await new TopicService().CreateTopic(acme.Id, "Sales", false);

            // The same phone keeps its data directory, so this script starts at the selector with
            // no sign-in: show still lacks the new group, the pull brings it, and tile 1 opens a
            // timeline with its topic Sales.
            var shown = phone.Run("show\ntap \"pull\"\ntap 1\n");
            Assert.DoesNotContain("Acme", Phone.After(shown, "show"));
            Assert.Contains("Acme", Phone.After(shown, "tap \"pull\""));
            Assert.Contains("TimelinePage ==", Phone.After(shown, "tap 1"));
            Assert.Contains("Sales", Phone.After(shown, "tap 1"));
        }

        [Fact]
        public async Task AMenuSlotSwitchesBackToTheRecentGroup()
        {
            var (alice, _) = await OwnerWithGroup("Smiths", "Holidays");
            var acme = await new GroupService().CreateGroup("Acme", GroupKind.business);
            await new TopicService().CreateTopic(acme.Id, "Sales", false);

            // tap 3 in the more-groups list opens the group with Sales; the menu's slot 2 then
            // leads back to the first group, whose topic Holidays shows.
            var shown = new Phone().Run(Phone.SignIn(alice) + "tap 2\ntap \"NavigationMenu\"\ntap \"MORE_GROUPS\"\ntap 3\ntap \"NavigationMenu\"\ntap 2\n");
            Assert.Contains("Sales", Phone.After(shown, "tap 3"));
            Assert.Contains("TimelinePage ==", Phone.After(shown, "tap 2"));
            Assert.Contains("Holidays", Phone.After(shown, "tap 2"));
        }

        [Fact]
        public async Task NewGroupAsksKindGroupNameAndTopicNameThenOffersTheInvitation()
        {
            var alice = Env.NewEmail("g");
            await Env.SignUpAsync(alice);

            // NEXT and CREATE are first tapped with empty fields, which must keep the page and
            // print the required-name key.
            var shown = new Phone().Run(Phone.SignIn(alice) + "tap \"GROUP_KIND_FAMILY\"\ntap \"NEXT\"\ntype 1 Smiths\ntap \"NEXT\"\n" +
                "tap \"CREATE\"\ntype 1 Holidays\ntap \"CREATE\"\nwait \"TopicInvitePage\"\ntap \"CLOSE\"\n");
            Assert.Contains("GROUP_NAME_REQUIRED", Phone.After(shown, "type 1 Smiths"));
            Assert.Contains("TOPIC_NAME_REQUIRED", Phone.After(shown, "type 1 Holidays"));
            Assert.Contains("== TopicInvitePage ==", shown);
            Assert.Matches("== TopicDetails ==\\s+.*\\s+Holidays", Phone.After(shown, "tap \"CLOSE\""));
            // The new account has no other group, so exactly one group with one topic must exist.
            var group = (await new GroupService().GetList()).Single();
            Assert.Equal(new[] { "Smiths", "Holidays" }, new[] { group.Name, group.Topics.Single().Name });
        }

        // The owner's group details, opened from the menu after choosing the group (its only one).
        static string Details(string email) => Phone.SignIn(email, "1") + "tap \"NavigationMenu\"\ntap 1\n";

        [Fact]
        public async Task DetailsShowOwnersMembersAndTopics()
        {
            var bob = Env.NewEmail("g");
            // Signed up first, since OwnerWithGroup leaves the owner as the session to send the
            // invitation.
            await Env.SignUpAsync(bob);
            var (alice, group) = await OwnerWithGroup("Smiths", "Holidays", "Recipes");
            await new TopicService().InviteUserOnTopic(group.Topics.First().Id, new[] { bob }, false);

            // The last tap 1 is the menu's, not the selector's from Phone.SignIn.
            var shown = Phone.After(new Phone().Run(Details(alice)), "tap 1");
            // (?i) lets the e-mails' local parts match in whatever case the page prints them.
            Assert.Matches($"(?i)== GroupDetails ==[\\s\\S]*GROUP_OWNERS[\\s\\S]*{alice.Split('@')[0]}[\\s\\S]*GROUP_MEMBERS[\\s\\S]*{bob.Split('@')[0]}[\\s\\S]*GROUP_TOPICS[\\s\\S]*Holidays[\\s\\S]*Recipes", shown);
        }

        [Fact]
        public async Task AnOwnerRenamesTheGroupABlankNameKeepsThePrompt()
        {
            var (alice, group) = await OwnerWithGroup("Smiths", "Holidays");

            var shown = new Phone().Run(Details(alice) + "tap \"PencilAlt\"\ntype 1\ntap \"EDIT\"\ntype 1 Smith family\ntap \"EDIT\"\n");
            // The first EDIT had a blank name and left the prompt open; the last EDIT shows the
            // new name.
            Assert.Contains("== popup PromptPopup ==", Phone.After(shown, "type 1 Smith family"));
            Assert.Matches("== GroupDetails ==[\\s\\S]*Smith family", Phone.After(shown, "tap \"EDIT\""));
            Assert.Equal("Smith family", (await new GroupService().GetGroup(group.Id)).Name);
        }

        [Fact]
        public async Task AnOwnerUploadsAGroupPictureFileAndRemovesIt()
        {
            var (alice, group) = await OwnerWithGroup("Smiths", "Holidays");
            var png = Path.Combine(AppContext.BaseDirectory, "Placeholder.png");

            // The line after Gallery is the path the file picker reads; the script waits for the
            // trash icon before removing the picture.
            var shown = new Phone().Run(Details(alice) + $"tap \"Camera\"\ntap \"Gallery\"\n{png}\nwait \"(icon Trash)\"\ntap \"Trash\"\n");
            Assert.Contains("(icon Trash)", Phone.After(shown, "wait \"(icon Trash)\""));
            Assert.DoesNotContain("(icon Trash)", Phone.After(shown, "tap \"Trash\""));
            // Env.Printed holds the server's own output, which logs the upload.
            Assert.Contains($"group #{group.Id} picture set", Env.Printed);
            Assert.Null((await new GroupService().GetGroup(group.Id)).Picture);
        }

        [Fact]
        public async Task AnOwnerRemovesAMemberWhoStaysGoneWhenTheDetailsReopen()
        {
            var bob = Env.NewEmail("g");
            await Env.SignUpAsync(bob);
            var (alice, group) = await OwnerWithGroup("Smiths", "Holidays");
            await new TopicService().InviteUserOnTopic(group.Topics.Single().Id, new[] { bob }, false);

            var shown = new Phone().Run(Details(alice) + "tap \"Trash\"\ntap \"CLOSE\"\ntap \"NavigationMenu\"\ntap 1\n");
            Assert.DoesNotContain("GROUP_MEMBERS", Phone.After(shown, "tap \"Trash\""));
            Assert.Contains("== GroupDetails ==", Phone.After(shown, "tap 1"));
            Assert.DoesNotContain("GROUP_MEMBERS", Phone.After(shown, "tap 1"));
            // Only the owner remains in the group's user list.
            Assert.Single(await new GroupService().GetUserList(group.Id));
        }
    }
}
