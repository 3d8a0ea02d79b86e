using WelvaDex.Tests.Jobs;
using Xunit;

namespace WelvaDex.Tests.Jobs
{
    public class AccountJobsTests
    {
        [Fact]
        public void FirstLaunchWalksThroughToTheSignInPage()
        {
            var phone = new Phone();
            var shown = phone.Run("tap \"WLKTH_NEXT_BTN\"\ntap \"WLKTH_NEXT_BTN\"\ntap \"WLKTH_NEXT_BTN\"\ntap \"WLKTH_NEXT_BTN\"\ntap \"WLKTH_\"\n");
            Assert.Contains("WLKTH_GROUP_TITLE", shown);
            Assert.Contains("== NavigationPage > SignIn", shown);
            Assert.Contains("== NavigationPage > SignIn", phone.Run(""));
        }
    }
}
