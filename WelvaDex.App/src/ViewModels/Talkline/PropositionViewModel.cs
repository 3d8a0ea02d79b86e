/*
 * Holds one recognized speech proposition in the talkline: its text, the recognizer's
 * alternatives, and flags for completed, capturing and already captured. CaptureCommand posts the
 * phrase to the current topic through the timeline service, broadcasts the created message over
 * "timeline.postNewMessage" and then records an insights event. ShowAlternatives opens a
 * CaptureAlternativesPopup bound to this instance, where an AlternativeViewModel can post instead
 * and write back to Phrase and the flags. Capturing disables the capture command while a post is
 * in flight.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

using WelvaDex.Core;
using WelvaDex.Core.Utils;

using WelvaDex.Core.Utils.Device;
using WelvaDex.Core.Extensions;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.Popups.Talkline;
using WelvaDex.App.ViewModels.Timeline;
using WelvaDex.Core.Insights;

namespace WelvaDex.App.ViewModels.Talkline
{
    public class PropositionViewModel : ViewModelBase
    {
        /// <summary>
        /// sessionId holds the recognizer request id, so later hypotheses and final phrases for the
        /// same request update this object instead of adding a new one.
        /// </summary>
        public string sessionId { get; set; }
        private string _phrase;
        public string Phrase
        {
            get { return _phrase; }
            set
            {
                SetProperty(ref _phrase, value);
            }
        }

        private ObservableCollection<AlternativeViewModel> _alternatives;
        public ObservableCollection<AlternativeViewModel> Alternatives
        {
            get { return _alternatives; }
            set
            {
                SetProperty(ref _alternatives, value, nameof(Alternatives), () =>
                {
                    // HasAlternatives is set through its property so a change notification is
                    // raised. With one alternative it stays false; two or more are needed.
                    HasAlternatives = Alternatives.Count() > 1;
                });
            }
        }

        private bool _hasAlternatives;
        public bool HasAlternatives
        {
            get { return _hasAlternatives; }
            set
            {
                SetProperty(ref _hasAlternatives, value);
            }
        }


        private bool _aleardyCaptured;
        public bool AlreadyCaptured
        {
            get { return _aleardyCaptured; }
            set { SetProperty(ref _aleardyCaptured, value); }
        }


        private bool _capturing;
        public bool Capturing
        {
            get { return _capturing; }
            set { SetProperty(ref _capturing, value); }
        }


        private bool _alternativeSelected;
        public bool AlternativeSelected
        {
            get { return _alternativeSelected; }
            set { SetProperty(ref _alternativeSelected, value); }
        }


        private bool _completed;
        public bool Completed
        {
            get { return _completed; }
            set { SetProperty(ref _completed, value); }
        }
        /// <summary>
        /// Computed on each read from AddedTime in the short time pattern of the current culture;
        /// it raises no change notification of its own.
        /// </summary>
        public string DisplayTime => AddedTime.ToString("t");

        private DateTime _addedTime;
        public DateTime AddedTime
        {
            get { return _addedTime; }
            set { SetProperty(ref _addedTime, value); }
        }

        public PropositionViewModel()
        {
            // AddedTime records the local time at which the proposition was created.
            AddedTime = DateTime.Now;
        }

        private ICommand closePopupAlternativeCommand;

        public ICommand ClosePopupAlternativeCommand
        {
            get
            {
                return ReturnCommand(ref closePopupAlternativeCommand, async () =>
                {
                    await CurrentNavigation.PopPopupOnMainThreadAsync();
                });
            }
        }


        /// <summary>
        /// The flag is the CanExecute state of ShowAlternatives; while it is true, the command
        /// reports that it cannot run.
        /// </summary>
        private bool showingAlternatives = false;
        private ICommand showAlternatives;

        public ICommand ShowAlternatives
        {
            get
            {
                return ReturnCommand(ref showAlternatives, ShowRecognitionAlternatives, () => !showingAlternatives);
            }
        }

        private ICommand captureCommand;

        public ICommand CaptureCommand
        {
            get
            {
                // The capture command can execute only while Capturing is false.
                return ReturnCommand(ref captureCommand, async () =>
                {
                    await PostAction();
                }, () => !Capturing);
            }
        }


        private void ShowRecognitionAlternatives()
        {
            showingAlternatives = true;
            try
            {
                // With no alternatives, no popup is opened.
                if (!Alternatives.Any()) return;

                // If a CaptureAlternativesPopup is already on the popup stack, a second one is not
                // pushed.
                var currentPopup = PopupNavigation.Instance.PopupStack.FirstOrDefault(p => p is CaptureAlternativesPopup);
                if (currentPopup != null) return;

                // The push is started without awaiting, and the finally block clears the flag as
                // soon as this method returns, including on the early returns.
                CurrentNavigation.PushPopupOnMainThreadAsync(new CaptureAlternativesPopup(this));
                return;
            }
            finally
            {
                showingAlternatives = false;
            }
        }
        public async Task PostAction()
        {
            // Uses the same membership rule as AlternativeViewModel: some upper of the session
            // topic must have a keeper token equal to the user's sub.
            var isUpperOfChannel = Core.Application.Current.Session.Topic.Uppers.Any(b => b.GroupUser.Upper.KeeperToken == Core.Application.Current.Session.User.Sub);
            if (!isUpperOfChannel)
            {
                // Both texts come from localization keys, and the second is taken from the
                // talkline area.
                ShowError("OPERATION_ABORTED".InternationalizeString(), "TOPIC_CAPTURE_JOIN_BEFORE".InternationalizeString(Core.Translate.Area.talkline));
                return;
            }


            ThreadManagerFactory.ExecuteOnMainThread(() =>
            {
                // Capturing is set on the main thread before the post so the bound command and UI
                // reflect the pending capture.
                Capturing = true;
            });

            // If the post throws, Capturing is reset so the command is enabled again.
            try
            {
                var msg = await Factory.Instantiate<ITimelineService>().PostInCurrentTopic(Phrase);

                ThreadManagerFactory.ExecuteOnMainThread(() =>
                {
                    Capturing = false;
                    AlreadyCaptured = true;

                    // On success, one main-thread block clears Capturing, marks the proposition
                    // captured and broadcasts the new message built from the returned id and
                    // content and the current group user.
                    MessagingServiceFactory.Current.SendMessage("timeline.postNewMessage", MessageViewModel.FromData(msg.Id, Session.Current.GroupUser.Id, msg.Content, Session.Current.GroupUser.FirstName, Session.Current.GroupUser.LastName, false));
                });
            }
            catch (Exception ex)
            {
                ThreadManagerFactory.ExecuteOnMainThread(() =>
                {
                    Capturing = false;
                });
                ShowError("OPERATION_ABORTED".InternationalizeString(), ex.Message);
                return;
            }


            // The insights event is recorded only after a successful post. A missing group or
            // topic makes the whole null-conditional chain null, so "Unknown" is sent in its
            // place.
            var insightsDico = new Dictionary<string, string>()
              {
                  { "groupId", Core.Application.Current.Session.Group?.Id.ToString() ?? "Unknown" },
                  { "topicId", Core.Application.Current.Session.Topic?.Id.ToString() ?? "Unknown" }
              };
            this.InsightsEvents(ApplicationInsightsEvents.captureMessage, insightsDico);
        }
    }
}
