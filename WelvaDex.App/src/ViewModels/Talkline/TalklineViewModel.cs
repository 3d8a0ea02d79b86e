/*
 * Keeps the talkline list of speech propositions, newest first, by listening to recognizer
 * messages. "cognitive.hypothesisReceived" creates or updates a proposition keyed by request id
 * with interim text. "cognitive.phraseReceived" sets the final phrase, marks the proposition
 * complete and attaches its alternatives sorted by weight, or removes the proposition when the
 * final phrase is blank. A shared instance is created on first access through Current, and the
 * finalizer drops both subscriptions.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

using WelvaDex.Core;
using WelvaDex.Core.Utils;

using WelvaDex.Core.Utils.Device;
using WelvaDex.Core.Extensions;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using System.Collections.ObjectModel;
using WelvaDex.Core.Transcription.Events.Client;
using WelvaDex.Core.Transcription.Models;

namespace WelvaDex.App.ViewModels.Talkline
{
    public class TalklineViewModel : ViewModelBase
    {
        /// <summary>
        /// Current creates the instance on first read and returns that same instance on every later
        /// read.
        /// </summary>
        private static TalklineViewModel currentTalkline;
        public static TalklineViewModel Current
        {
            get
            {
                if (currentTalkline == null)
                {
                    currentTalkline = new TalklineViewModel();
                }
                return currentTalkline;
            }
        }

        private ObservableCollection<PropositionViewModel> _propositions = new ObservableCollection<PropositionViewModel>();

        private string currentLanguage;
        public string CurrentLanguage
        {
            get { return currentLanguage; }
            set { SetProperty(ref currentLanguage, value); }
        }

        public TalklineViewModel()
        {
            MessagingServiceFactory.Current.Subscribe<SpeechHypothesisEventArgs>("cognitive.hypothesisReceived", (svc, hypothesis) =>
            {
                // Propositions are matched on RequestId; an unknown id creates a new proposition
                // at the top, so the first interim result of a request makes it appear.
                var proposition = Propositions.FirstOrDefault(b => b.sessionId == hypothesis.RequestId);
                if (proposition == null)
                {
                    proposition = new PropositionViewModel() { sessionId = hypothesis.RequestId };
                    AddProposition(proposition);
                }
                proposition.Phrase = hypothesis.Hypothesis;
            });

            MessagingServiceFactory.Current.Subscribe<SpeechPhraseEventArgs>("cognitive.phraseReceived", (svc, message) =>
            {
                var proposition = Propositions.FirstOrDefault(b => b.sessionId == message.RequestId);
                // A new proposition is created only when the final phrase has text. A blank final
                // phrase is ignored for an unknown id and removes the proposition for a known one.
                if (proposition == null && !string.IsNullOrWhiteSpace(message.Phrase))
                {
                    var p = new PropositionViewModel() { sessionId = message.RequestId };
                    AddProposition(p);
                    proposition = p;
                }
                if (proposition == null) return;
                if (string.IsNullOrWhiteSpace(message.Phrase)) { this.RemoveProposition(proposition); return; }
                proposition.Phrase = message.Phrase;
                proposition.Completed = true;
                // For example, alternatives weighted 0.2 and 0.7 end up ordered 0.7 then 0.2. Each
                // alternative keeps a reference to this proposition, and assigning Alternatives
                // recomputes HasAlternatives.
                proposition.Alternatives = message.Alternatives.Select(b => new AlternativeViewModel(proposition) { Phrase = b.Phrase, Weight = b.Weight }).OrderByDescending(b => b.Weight).ToObservableCollection();
            });
        }

        ~TalklineViewModel()
        {
            MessagingServiceFactory.Current.Unsubscribe("cognitive.hypothesisReceived");
            MessagingServiceFactory.Current.Unsubscribe("cognitive.phraseReceived");
        }

        public ObservableCollection<PropositionViewModel> Propositions
        {
            get { return _propositions; }
            set { SetProperty(ref _propositions, value); }
        }

        public void AddProposition(PropositionViewModel model)
        {
            // Inserting at index 0 keeps the newest proposition first in the list.
            Propositions.Insert(0, model);
        }

        public void RemoveProposition(PropositionViewModel model)
        {
            Propositions.Remove(model);
        }

        public override async Task InitViewModel()
        {
            // If the application, session or user is missing, the chain yields null and
            // CurrentLanguage becomes null.
            CurrentLanguage = Core.Application.Current?.Session?.User?.Language;
            // Nothing is awaited asynchronously; the returned task has already completed.
            await Task.FromResult(true);
        }
    }
}
