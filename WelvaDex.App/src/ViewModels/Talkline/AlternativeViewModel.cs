/*
 * Represents one recognition alternative for a proposition and lets the user post its phrase to
 * the current topic instead of the proposition's own text. After a membership check on the session
 * topic, the phrase is posted through the timeline service. On the main thread the parent
 * proposition is then updated to show the chosen phrase as captured, and a
 * "timeline.postNewMessage" message carries the new message view model. Finally the open popup is
 * closed.
 */
using System;
using System.Windows.Input;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

using WelvaDex.Core;
using WelvaDex.Core.Utils;

using WelvaDex.Core.Utils.Device;
using WelvaDex.Core.Extensions;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Data.Models;
using WelvaDex.App.ViewModels.Timeline;

namespace WelvaDex.App.ViewModels.Talkline
{
    public class AlternativeViewModel : ViewModelBase
    {
        private string _phrase;
        /// <summary>
        /// Weight is the recognizer's score for this alternative; the talkline orders a
        /// proposition's alternatives by it, highest first.
        /// </summary>
        private decimal _weight;
        private PropositionViewModel parentProposition;

        public string Phrase
        {
            get { return _phrase; }
            set
            {
                SetProperty(ref _phrase, value);
            }
        }

        public decimal Weight
        {
            get { return _weight; }
            set
            {
                SetProperty(ref _weight, value);
            }
        }

        private ICommand postAlternativeCommand;

        public AlternativeViewModel(PropositionViewModel parent)
        {
            this.parentProposition = parent;
        }

        public ICommand PostAlternativeCommand
        {
            get
            {
                return ReturnCommand(ref postAlternativeCommand, async () =>
                {
                    await PostMessageAction();
                });
            }
        }

        public async Task PostMessageAction()
        {
            // Posting is allowed only if some upper of the session topic has a keeper token equal
            // to the session user's sub; otherwise an error is shown and nothing is posted.
            var isUpperOfChannel = Core.Application.Current.Session.Topic.Uppers.Any(b => b.GroupUser.Upper.KeeperToken == Core.Application.Current.Session.User.Sub);
            if (!isUpperOfChannel)
            {
                ShowError("Operation aborted", "You can't capture on this topic. Join topic before :)");
                return;
            }

            var msg = await Factory.Instantiate<ITimelineService>().PostInCurrentTopic(Phrase);
            ThreadManagerFactory.ExecuteOnMainThread(() =>
            {
                // Overwriting the parent's phrase makes the chosen alternative replace the
                // recognized text, and the two flags mark the proposition as captured from an
                // alternative.
                parentProposition.Phrase = Phrase;
                parentProposition.AlternativeSelected = true;
                parentProposition.AlreadyCaptured = true;

                MessagingServiceFactory.Current.SendMessage("timeline.postNewMessage", MessageViewModel.FromData(msg.Id, Session.Current.GroupUser.Id, msg.Content, Session.Current.GroupUser.FirstName, Session.Current.GroupUser.LastName, false));
            });

            // Closes the alternatives popup once the post has returned.
            await CurrentNavigation.PopPopupOnMainThreadAsync();
        }
    }
}
