/*
 * Describes the first walkthrough step at position 0; its button moves PagesViewModel on to
 * position 1.
 */
namespace WelvaDex.App.ViewModels.Walkthrough.Pages
{
    public class WelcomePageViewModel : BasePageViewModel
    {
        public override string ResourceName => "WelvaDex.Core.UI.Assets.walkthrough.Welcome";

        public override string Title => "WLKTH_WELCOME_TITLE_EU".InternationalizeStringWithEmoji();
        public override string FirstPhrase => "WLKTH_WELCOME_1ST_PH".InternationalizeStringWithEmoji();

        public override string LastPhrase => "WLKTH_WELCOME_LAST_PH".InternationalizeStringWithEmoji();

        public override int Position => 0;
    }
}
