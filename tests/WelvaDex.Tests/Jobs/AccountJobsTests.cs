/*
 * Drives account flows through the device program and checks both its printed screens and the
 * server's log in Env.Printed: the first-launch walkthrough, password sign-in, social sign-in,
 * account creation awaiting e-mail confirmation, resending the confirmation, reconnection and
 * logout. Accounts are made with Env and the Data.Api services before a script runs, and each gets
 * a fresh e-mail so server log lines can be matched by address. A Phone keeps its data directory
 * across Run calls, so a second Run on the same phone is a later launch of that device; tests that
 * must act while the device is open use LiveDevice.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WelvaDex.Data.Api.Services;
using WelvaDex.Data.Models;
using WelvaDex.Tests.Jobs;
using Xunit;

namespace WelvaDex.Tests.Jobs
{
    public class AccountJobsTests
    {
        /// <summary>
        /// Taps the sign-in control once to submit the address, waits for the password field, then
        /// taps the same control again to submit the password.
        /// </summary>
        static string SignIn(string email, string password) => $"type \"LOGIN_EMAIL\" {email}\ntap \"LOGIN_SIGNIN\"\nwait \"LOGIN_PASSWD\"\ntype \"LOGIN_PASSWD\" {password}\ntap \"LOGIN_SIGNIN\"\n";

        /// <summary>
        /// The screen printed last.
        /// </summary>
        static string Last(string shown) => shown.Substring(shown.LastIndexOf("     == "));

        /// <summary>
        /// A new phone signed in with the password of a new account, which has the group "Builders" with the topic "Garden", chosen in the group selector.
        /// </summary>
        static async Task<(Phone, string)> SignedInPhone()
        {
            var email = Env.NewEmail();
            // SignUpAsync also makes the new token the session's, so the group and topic below are
            // created as this account.
            await Env.SignUpAsync(email);
            await new UppperService().InitializeAccount();
            var group = await new GroupService().CreateGroup("Builders", GroupKind.family);
            await new TopicService().CreateTopic(group.Id, "Garden", false);
            var phone = new Phone();
            // The first "show" prints the group selector and "tap 1" picks its only entry;
            // Last(shown) is the text after the final screen header, which must be the timeline
            // naming Garden.
            var shown = phone.Run(Phone.Walkthrough + SignIn(email, "secret-1") + "show\ntap 1\nshow\n");
            Assert.Contains("== GroupSelectorPage ==", shown);
            Assert.Contains("Garden", Last(shown));
            // The phone is handed back so a test can launch it again on the same data, already
            // signed in.
            return (phone, email);
        }

        [Fact]
        public void FirstLaunchWalksThroughToTheSignInPage()
        {
            var phone = new Phone();
            // Denying the microphone before the walkthrough raises the WLKTH_MICROPHONE_REQUIRED
            // dialog; after "OK" and "allow Microphone", the final two walkthrough taps are sent
            // again to reach the sign-in page.
            var shown = phone.Run("deny Microphone\n" + Phone.Walkthrough + "tap \"OK\"\nallow Microphone\ntap \"WLKTH_NEXT_BTN\"\ntap \"WLKTH_LETS_GO_BTN\"\n");
            Assert.Contains("== dialog: WLKTH_MICROPHONE_REQUIRED ==", shown);
            Assert.Contains("WLKTH_GROUP_TITLE", shown);
            Assert.Contains("WLKTH_CAP_TITLE", shown);
            Assert.Contains("== NavigationPage > SignIn", shown);
            // An empty script is a fresh launch on the same data; it must land on the sign-in page
            // with no walkthrough commands.
            Assert.Contains("== NavigationPage > SignIn", phone.Run(""));
        }

        [Fact]
        public async Task SignInWithThePasswordOpensTheLastGroupAndTopic()
        {
            var (phone, email) = await SignedInPhone();
            var settings = Path.Combine(phone.Data, "settings", "Settings.json");
            // Setting storedCredentials to JSON null forces the next launch through the password
            // page; the pattern matches any string value, including an empty one.
            File.WriteAllText(settings, Regex.Replace(File.ReadAllText(settings), "\"storedCredentials\":\\s*\"[^\"]*\"", "\"storedCredentials\": null"));
            // The wrong password leaves the device on the password field, so the correct one is
            // typed there and submitted with another tap.
            var shown = phone.Run(SignIn(email, "wrong") + "type \"LOGIN_PASSWD\" secret-1\ntap \"LOGIN_SIGNIN\"\n");
            Assert.Contains("[toast] ACCESS_DENIED / BAD_CREDENTIALS", shown);
            Assert.Contains("> TimelinePage ==", Last(shown));
            Assert.Contains("Garden", Last(shown));
        }

        [Fact]
        public async Task SignInWithGoogleOrFacebook()
        {
            var taken = Env.NewEmail();
            await Env.SignUpAsync(taken);
            var email = Env.NewEmail();
            var phone = new Phone();
            // Each bare e-mail line after a provider tap is what the device reads as that
            // provider's account. The already registered address brings up SwitchToProviderPopup,
            // which "back" closes, while the new address through Google goes on to group creation.
            var shown = phone.Run(Phone.Walkthrough + $"tap \"Facebook\"\n{taken}\nback\ntap \"Google\"\n{email}\n");
            Assert.Contains("== popup SwitchToProviderPopup ==", shown);
            Assert.Contains("== popup GroupCreationPopup ==", Last(shown));
            Assert.Contains("== popup GroupCreationPopup ==", Last(phone.Run("")));
            Assert.Contains($"account {email} is now a complete upper", Env.Printed);
        }

        [Fact]
        public async Task CreatingAnAccountSignsInOnceTheEmailIsConfirmed()
        {
            var email = Env.NewEmail();
            // Runs on a worker task because the device blocks at "wait" until the e-mail is
            // confirmed, and this test must confirm it in the meantime. The first NEXT with no
            // first name and the second with no last name raise the two errors asserted below.
            var run = Task.Run(() => new Phone().Run(Phone.Walkthrough + $"type \"LOGIN_EMAIL\" {email}\ntap \"LOGIN_SIGNIN\"\nwait \"CreateUserAccount\"\ntap \"NEXT\"\n"
                + "type \"CREATE_FIRSTNAME\" Ann\ntap \"NEXT\"\ntype \"CREATE_LASTNAME\" Lee\ntype \"LOGIN_PASSWD\" Secret-1\ntap \"NEXT\"\n"
                + "wait \"GroupCreationPopup\"\n"));
            // Polls every 100 ms, at most 1200 times (about two minutes), for the server's
            // creation line; without it ConfirmAsync would find no matching link.
            for (int i = 0; i < 1200 && !Env.Printed.Contains($"account {email} created"); i++)
                await Task.Delay(100);
            await Env.ConfirmAsync(email);
            var shown = await run;
            Assert.Contains("== NavigationPage > CreateUserAccount ==", shown);
            Assert.Contains("UNABLE_TO_CREATE_ACCOUNT / FIRST_NAME_REQUIRED", shown);
            Assert.Contains("UNABLE_TO_CREATE_ACCOUNT / LAST_NAME_REQUIRED", shown);
            Assert.Contains("ACC_PWD_COMPLEX_LENGTH", shown);
            Assert.Contains("== popup WaitingForMailValidationPopup ==", shown);
            Assert.Contains("== popup GroupCreationPopup ==", Last(shown));
            Assert.Contains($"account {email} is now a complete upper", Env.Printed);
        }

        [Fact]
        public async Task SignInChecksTheEmailAndSendsTheConfirmationAgain()
        {
            var email = Env.NewEmail();
            Assert.True(await new AuthService().RegisterAccount(email, "Ann", "Lee", "secret-1"));
            var shown = new Phone().Run(Phone.Walkthrough + $"type \"LOGIN_EMAIL\" ann@\ntap \"LOGIN_SIGNIN\"\ntype \"LOGIN_EMAIL\" {email}\ntap \"LOGIN_SIGNIN\"\ntap \"SEND_FEEDBACK_TITLE\"\n");
            Assert.Contains("[toast] BAD_EMAIL_FORMAT", shown);
            Assert.Contains("== popup NotValidatedEmailPopup ==", shown);
            Assert.Contains("UNCONFIRMED_EMAIL_SENDBACK_SUCCESS", shown);
            // Expects two links for this address, one from registration and one from the resend;
            // the address appears URL-escaped, as ConfirmAsync matches it.
            Assert.Equal(2, Regex.Matches(Env.Printed, "confirmation link[^\n]*" + Regex.Escape(Uri.EscapeDataString(email))).Count);

            // a send the server refuses (the e-mail was confirmed meanwhile) shows an error and gives the button back
            var confirmed = Env.NewEmail();
            Assert.True(await new AuthService().RegisterAccount(confirmed, "Ann", "Lee", "secret-1"));
            using (var device = new LiveDevice(new Phone()))
            {
                device.Send(Phone.Walkthrough + $"type \"LOGIN_EMAIL\" {confirmed}\ntap \"LOGIN_SIGNIN\"");
                device.Until(s => s.Contains("NotValidatedEmailPopup"));
                // Confirming while the popup is open makes the server refuse the next resend.
                await Env.ConfirmAsync(confirmed);
                device.Send("tap \"SEND_FEEDBACK_TITLE\"");
                // The toast is looked for in the device's whole output, and SEND_FEEDBACK_TITLE on
                // screen means the button is usable again.
                device.Until(s => s.Contains("SEND_FEEDBACK_TITLE") && device.Printed.Contains("[toast] SERVER_ERROR / ERROR_OCCURED"));
            }
        }

        [Fact]
        public async Task ALaterStartReconnectsOrAsksForAConnection()
        {
            var (phone, _) = await SignedInPhone();
            var shown = phone.Run("offline\nonline\n");
            Assert.Contains("== NoConnectionPage ==", shown);
            Assert.Contains("> TimelinePage ==", Last(shown));
            // A child process started through ProcessStartInfo inherits this process's environment
            // by default, so the next launch of the device sees this variable.
            Environment.SetEnvironmentVariable("WELVADEX_OFFLINE", "1");
            try
            {
                shown = phone.Run("online\ntap \"CNX_RETRY\"\n");
                Assert.Contains("CNX_REQUIRED", shown);
                Assert.Contains("> TimelinePage ==", Last(shown));
            }
            finally
            {
                // Cleared even on failure, since tests run one at a time in this one process and
                // each later device would inherit the variable.
                Environment.SetEnvironmentVariable("WELVADEX_OFFLINE", null);
            }
        }

        [Fact]
        public async Task LoggingOutFromTheProfileUnregistersTheDevice()
        {
            var (phone, _) = await SignedInPhone();
            // Only server lines printed after this offset are searched, so the logout's own lines
            // are checked.
            var before = Env.Printed.Length;
            var shown = phone.Run("tap \"NavigationMenu\"\ntap \"StackLayout: (NControlView)\"\ntap \"LOGOUT\"\n");
            Assert.Contains("== UserProfilePage ==", shown);
            Assert.Contains("== NavigationPage > SignIn ==", Last(shown));
            Assert.Contains("unregistered", Env.Printed.Substring(before));
            Assert.Contains("[auth] token revoked", Env.Printed.Substring(before));
        }
    }
}
