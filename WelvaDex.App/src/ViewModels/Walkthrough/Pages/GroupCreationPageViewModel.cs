/*
 * Describes the group creation step at position 1, with the generic view; its button moves
 * PagesViewModel on to position 2.
 */
namespace WelvaDex.App.ViewModels.Walkthrough.Pages
{
    public class GroupCreationPageViewModel : BasePageViewModel
    {
        public override string ResourceName => "WelvaDex.Core.UI.Assets.walkthrough.Groups";

        public override string Title => "WLKTH_GROUP_TITLE".InternationalizeStringWithEmoji();

        public override string FirstPhrase => "WLKTH_GROUP_1ST_PH".InternationalizeStringWithEmoji();

        public override string LastPhrase => "WLKTH_GROUP_LAST_PH".InternationalizeStringWithEmoji();

        public override int Position => 1;
    }
}
