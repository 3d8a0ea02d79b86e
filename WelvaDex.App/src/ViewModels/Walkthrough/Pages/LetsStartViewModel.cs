/*
 * Describes the final step at position 4, with its own button title; PagesViewModel responds to
 * this position by ending the walkthrough instead of advancing.
 */
namespace WelvaDex.App.ViewModels.Walkthrough.Pages
{
    public class LetsStartViewModel : BasePageViewModel
    {
        public override string ResourceName => "WelvaDex.Core.UI.Assets.walkthrough.Rocket";

        public override string Title => "WLKTH_LS_TITLE".InternationalizeStringWithEmoji();

        public override string FirstPhrase => "WLKTH_LS_1ST_PH".InternationalizeStringWithEmoji();

        public override string LastPhrase => "WLKTH_LS_LAST_PH".InternationalizeStringWithEmoji();

        public override string ButtonTitle => "WLKTH_LETS_GO_BTN".InternationalizeStringWithEmoji();

        public override int Position => 4;
    }
}
