/*
 * Describes the capture step at position 3, which PagesViewModel treats as the step that needs
 * microphone permission; it uses the CapturePage view instead of the generic one.
 */
using WelvaDex.App.Views.Walkthrough.Pages;

namespace WelvaDex.App.ViewModels.Walkthrough.Pages
{
    public class CapturePageViewModel : BasePageViewModel
    {
        public override string ResourceName => "WelvaDex.Core.UI.Assets.walkthrough.Capture";

        public override string Title => "WLKTH_CAP_TITLE".InternationalizeStringWithEmoji();

        public override string FirstPhrase => "WLKTH_CAP_1ST_PH_1".InternationalizeStringWithEmoji();

        public override string LastPhrase => "WLKTH_CAP_LAST_PH".InternationalizeStringWithEmoji();

        public override int Position => 3;

        public override bool IsGenericView => false;

        public override System.Type ViewType => typeof(CapturePage);
    }
}
