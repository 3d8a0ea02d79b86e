/*
 * Describes the contacts step at position 2; its button moves PagesViewModel on to position 3, the
 * capture step.
 */
namespace WelvaDex.App.ViewModels.Walkthrough.Pages
{
    public class ContactsPageViewModel : BasePageViewModel
    {
        public override string ResourceName => "WelvaDex.Core.UI.Assets.walkthrough.Contacts";

        public override string Title => "WLKTH_CONTACTS_TITLE".InternationalizeStringWithEmoji();

        public override string FirstPhrase => "WLKTH_CONTACTS_1ST_PH".InternationalizeStringWithEmoji();

        public override string LastPhrase => "WLKTH_CONTACTS_LAST_PH".InternationalizeStringWithEmoji();

        public override int Position => 2;
    }
}
