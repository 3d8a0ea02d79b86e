/*
 * Backs a feedback popup where the user picks a feeling through four commands, types feedback text
 * and chooses whether to stay anonymous. SendCommand builds a title from the chosen feeling and
 * passes it, the Feedback text and StayAnonymous to DiscourseService.SendFeedback, then records an
 * insights event. The popup is popped on cancel and at the end of every send attempt that gets
 * past the blank-text check. The sendingFeedback flag is set while a send runs and is read by
 * SendCommand's can-execute predicate.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

using AppTranslations = WelvaDex.Core.Resources.Localization.AppTranslations;
using WelvaDex.Data.Api.Services;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Insights;

namespace WelvaDex.App.ViewModels
{
    public class FeedbackViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts true, so feedback is sent anonymously unless the user toggles it off through
        /// StayAnonymousToggleCommand.
        /// </summary>
        bool stayAnonymous = true;
        public FeedbackViewModel()
        {

        }

        private FeelingKind feeling;

        /// <summary>
        /// Gets or sets the feeling.
        /// </summary>
        /// <value>The feeling.</value>
        public FeelingKind Feeling
        {
            get => feeling;
            set => SetProperty(ref feeling, value);
        }

        private string content;

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>The content.</value>
        public string Content
        {
            get => content;
            set => SetProperty(ref content, value);
        }

        private ICommand setFeelingRage;
        /// <summary>
        /// Each feeling command is created on first read and cached in its field, so bindings get
        /// the same instance; all four only assign Feeling.
        /// </summary>
        public ICommand SetFeelingRage => setFeelingRage ??
            (setFeelingRage = new Command(() => SetFeeling(FeelingKind.rage)));

        private ICommand setFeelingConfused;
        public ICommand SetFeelingConfused => setFeelingConfused ??
            (setFeelingConfused = new Command(() => SetFeeling(FeelingKind.confused)));

        private ICommand setFeelingSmile;
        public ICommand SetFeelingSmile => setFeelingSmile ??
            (setFeelingSmile = new Command(() => SetFeeling(FeelingKind.smile)));

        private ICommand setFeelingHearts;
        public ICommand SetFeelingHearts => setFeelingHearts ??
           (setFeelingHearts = new Command(() => SetFeeling(FeelingKind.hearts)));

        /// <summary>
        /// Sets the feeling.
        /// </summary>
        /// <param name="kind">Kind.</param>
        private void SetFeeling(FeelingKind kind) => Feeling = kind;

        private bool tipVisible;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:WelvaDex.App.ViewModels.FeedbackViewModel"/> tip visible.
        /// </summary>
        /// <value><c>true</c> if tip visible; otherwise, <c>false</c>.</value>
        public bool TipVisible
        {
            get => tipVisible;
            set => SetProperty(ref tipVisible, value);
        }

        private string feedback;

        /// <summary>
        /// Gets or sets the feedback.
        /// </summary>
        /// <value>The feedback.</value>
        public string Feedback
        {
            get => feedback;
            // The callback recomputes TipVisible from the stored text: it is true only for
            // non-empty text under 20 characters, so "Nice app" (8 characters) shows the tip,
            // while a 20-character text, an empty string or null hides it.
            set => SetProperty(ref feedback, value, () =>
            {
                TipVisible = !string.IsNullOrEmpty(feedback) && feedback.Length < 20;
            });
        }



        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:WelvaDex.App.ViewModels.FeedbackViewModel"/> stay anonymous.
        /// </summary>
        /// <value><c>true</c> if stay anonymous; otherwise, <c>false</c>.</value>
        public bool StayAnonymous
        {
            get => stayAnonymous;
            set => SetProperty(ref stayAnonymous, value);
        }

        private ICommand stayAnonymousToggleCommand;
        public ICommand StayAnonymousToggleCommand => ReturnCommand(ref stayAnonymousToggleCommand, () => StayAnonymous = !StayAnonymous);

        private ICommand cancelCommand;
        public ICommand CancelCommand => ReturnCommand(ref cancelCommand, async () => await CurrentNavigation.PopPopupOnMainThreadAsync());

        private bool sendingFeedback;
        private ICommand sendCommand;
        /// <summary>
        /// The predicate returns false while a send is in progress.
        /// </summary>
        public ICommand SendCommand => ReturnCommand(ref sendCommand, async () => await SendAction(), () => !sendingFeedback);

        /// <summary>
        /// Gets the feedback title.
        /// </summary>
        /// <returns>The feedback title.</returns>
        private string getFeedbackTitle()
        {
            // Maps each of the four selectable feelings to a title prefixed with an emoji
            // shortcode; any other Feeling value gets the generic title.
            switch (Feeling)
            {
                case FeelingKind.rage:
                    return ":angry: App feedback";
                case FeelingKind.confused:
                    return ":confused: App feedback";
                case FeelingKind.smile:
                    return ":smile: App feedback";
                case FeelingKind.hearts:
                    return ":heart_eyes: App feedback";
                default:
                    return ":information_source: application feedback";
            }


        }

        /// <summary>
        /// Sends the action.
        /// </summary>
        /// <returns>The action.</returns>
        private async Task SendAction()
        {
            // Blank or whitespace-only text returns before the flag is set, so nothing is sent and
            // the popup stays open.
            if (string.IsNullOrWhiteSpace(Feedback))
                return;

            sendingFeedback = true;
            try
            {
                var discourseServices = new DiscourseService();
                await discourseServices.SendFeedback(getFeedbackTitle(), Feedback, StayAnonymous);
                // The insights event is recorded only when SendFeedback completes without
                // throwing; an exception skips it and is dropped by the catch below.
                InsightsEvents(ApplicationInsightsEvents.profileSendFeedback);
            }
            catch
            {
            }
            finally
            {
                // Runs on success and failure alike: the popup closes, the thank-you message shows
                // for eight seconds, and only then is the flag cleared so SendCommand can run
                // again.
                await CurrentNavigation.PopPopupOnMainThreadAsync();
                ShowInfo(null, AppTranslations.THX_FEEDBACK, TimeSpan.FromSeconds(8));
                sendingFeedback = false;
            }
          
        }
    }
}
