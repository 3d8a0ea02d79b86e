/*
 * Base view model for screens that combine a message timeline with a voice talkline. One main
 * button posts a typed message, stops a running talkline or starts one, and it is blocked while
 * startup runs. Starting initializes the group voice client, then the transcription client, keeps
 * the device awake and reports the microphone as on. Messaging-service events then drive
 * IsMicrophoneEnabled: a ready-to-transcript event sets it and a stopped event clears it. Derived
 * classes supply content display and may override message posting and insertion into Elements.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;
using WelvaDex.App.ViewModels.Timeline;
using AppTranslations = WelvaDex.Core.Resources.Localization.AppTranslations;

using WelvaDex.Core;
using WelvaDex.Core.Audio;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.InternalWebsockets.Services;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Data.Api.Services;
using WelvaDex.Data.Models;
using WelvaDex.App.Popups;
using WelvaDex.App.Popups.Talkline;

namespace WelvaDex.App.ViewModels
{
    public abstract class TalklineableViewModel : ViewModelBase
    {
        private ObservableCollection<TimelineEntryViewModel> elements;
        private bool locked;
        private bool isTypingMessage;
        private bool isMicrophoneEnabled;
        private bool isOnlyLoodspeakerEnabled;

        /// <summary>
        /// Defined talkline initialized state
        /// </summary>
        /// <value><c>true</c> if talkline activated; otherwise, <c>false</c>.</value>
        protected bool TalklineActivated { get; private set; }

        public TalklineableViewModel()
        {
            // When transcription is ready, the talkline popup is opened through the messaging
            // service and the microphone is marked enabled; this event, not initTalklineAction, is
            // what sets IsMicrophoneEnabled to true.
            MessagingServiceFactory.Current.Subscribe("talkline.readyToTranscript", svc =>
            {
                svc.SendMessage("talkline.open");
                IsMicrophoneEnabled = true;
            });

            // Also receives the talkline.stopped message that StopTalklineAction sends, which is
            // how stopping clears the microphone flag.
            MessagingServiceFactory.Current.Subscribe("talkline.stopped", svc =>
            {
                IsMicrophoneEnabled = false;
            });
        }

        /// <summary>
        /// The finalizer removes both subscriptions made in the constructor.
        /// </summary>
        ~TalklineableViewModel()
        {
            MessagingServiceFactory.Current.Unsubscribe(new[] { "talkline.readyToTranscript", "talkline.stopped" });
        }

        public ObservableCollection<TimelineEntryViewModel> Elements
        {
            get => elements;
            set => SetProperty(ref elements, value);
        }

        public bool LockedOnBackground
        {
            get => locked;
            set => SetProperty(ref locked, value);
        }


        public bool IsTypingMessage
        {
            get => isTypingMessage;
            set
            {
                SetProperty(ref isTypingMessage, value);
            }
        }


        public bool IsMicrophoneEnabled {
            get => isMicrophoneEnabled;
            set => SetProperty(ref isMicrophoneEnabled, value);
        }


        public bool IsOnlyLoodspeakerEnabled {
            get => isOnlyLoodspeakerEnabled;
            set => SetProperty(ref isOnlyLoodspeakerEnabled, value);
        }

        private ICommand openMenuCommand;
        public ICommand OpenMenuCommand => ReturnCommand(ref openMenuCommand, () => MessagingServiceFactory.Current.SendMessage("leftMenu.show"));

        private ICommand talklineCommand;
        public ICommand TalklineCommand => ReturnCommand(ref talklineCommand, () => MessagingServiceFactory.Current.SendMessage("talkline.open"));

        private bool sendingAttachment;
        private ICommand sendAttachment;

        public ICommand SendAttachment => ReturnCommand(ref sendAttachment, SendAttachmentAction, () => !sendingAttachment);

        /// <summary>
        /// initTalklineAction sets it for its whole run, and the main button's predicate reads it
        /// to refuse a second start.
        /// </summary>
        protected bool performMainAction;
        private ICommand mainButtonCommand;

        /// <summary>
        /// Branch order matters: typed text always wins, so while a message is being typed the
        /// button posts even with the microphone on; otherwise the microphone flag picks stop or
        /// start.
        /// </summary>
        public ICommand MainButtonCommand => ReturnCommand(ref mainButtonCommand, async () =>
                                      {
                                          if (IsTypingMessage)
                                              await PostMessageAction();
                                          else
                                          {
                                              if (IsMicrophoneEnabled)
                                              {
                                                  StopTalklineAction();
                                              }
                                              else
                                              {
                                                  await initTalklineAction();
                                              }
                                          }

                                      }, () => !performMainAction);
                                      
        /// <summary>
        /// Initializes the talkline action.
        /// </summary>
        /// <returns>The talkline action.</returns>
        private async Task initTalklineAction()
        {
            // Raised before the first await, so the button stays disabled through the whole
            // startup; the finally clears it on success and on failure.
            performMainAction = true;
            try
            {
                await CurrentNavigation.PushPopupOnMainThreadAsync(new SpeechConnexionInitializingPopup());
                // The SIP client is initialized first: the speech client's ready event connects it.
                var events = TopicVoiceConferenceEvents.Get();
                GroupVoiceInteractionFactory.Instance.Initialize(events);
                // ConfigureAwait(false) lets the rest run off the UI thread, which is why the
                // sleep lock below is marshalled back through ExecuteOnMainThread.
                await Core.Application.Current.Session.TranscriptionClient.InitializeClient().ConfigureAwait(false);
                ThreadManagerFactory.ExecuteOnMainThread(delegate
                {
                    DependencyService.Get<IDeviceSleep>()?.PreventSleep(true);
                });
                
                await UserSevice.ChangeMicrophoneState(true).ConfigureAwait(false);
                TalklineActivated = true;
            }
            catch (Exception ex1)
            {
                TalklineActivated = false;
                // Only this failure path pops the initializing popup; it also clears the flag,
                // shows an error and passes the exception on with an action tag.
                await CurrentNavigation.PopPopupOnMainThreadAsync();
                ShowError(AppTranslations.TALKLINE_ERROR_MESSAGE);
                Core.Application.Current.PropagateException(ex1, new Dictionary<string, string>() { { "Action", "Initialize talkline" } });

            }
            finally {
                performMainAction = false; 
            }
        }

        /// <summary>
        /// Stops the talkline action.
        /// </summary>
        protected void StopTalklineAction()
        {
            
            try
            {
                // Leaves the room before closing the connection, then stops transcription; the
                // microphone-off call runs on a separate task and is not awaited, so this method
                // returns before it finishes.
                GroupVoiceInteractionFactory.Instance.LeftCurrentRoom();
                GroupVoiceInteractionFactory.Instance.CloseConnection();
                Core.Application.Current.Session.TranscriptionClient.Stop();
                Task.Factory.StartNew(async () =>
                {
                    await UserSevice.ChangeMicrophoneState(false);
                });
            }
            catch (Exception ex1)
            {
                Core.Application.Current.PropagateException(ex1, new Dictionary<string, string>() { { "Action", "Stop talkline" } });
            }
            finally
            {
                // Runs even if a stop step threw, so the talkline is always marked inactive, sleep
                // is allowed again and the stopped message resets IsMicrophoneEnabled.
                TalklineActivated = false;
                DependencyService.Get<IDeviceSleep>()?.PreventSleep(false);
                MessagingServiceFactory.Current.SendMessage("talkline.stopped");
            }

        }

        /// <summary>
        /// Sends the attachment action.
        /// </summary>
        private void SendAttachmentAction()
        {
            // The push below is started without awaiting, so the flag covers only building the
            // popup and starting the push.
            sendingAttachment = true;
            try
            {
                // The popup's view model calls back with the id of a sent message, which
                // MessageViewModel.FromData combines with the session group user's id and names
                // before it is inserted into the timeline.
                var popup = new PictureSelectorPopup(new AttachmentSelectorPopupViewModel((messageId) =>
                {
                    InsertMessage(MessageViewModel.FromData(messageId, Core.Application.Current.Session.GroupUser.Id, null, Core.Application.Current.Session.GroupUser.FirstName, Core.Application.Current.Session.GroupUser.LastName, true));
                }));

                CurrentNavigation.PushPopupOnMainThreadAsync(popup);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            finally
            {
                sendingAttachment = false;
            }
        }

        /// <summary>
        /// Posts the message action.
        /// </summary>
        /// <returns>The message action.</returns>
        internal virtual async Task PostMessageAction()
        {
            // The default does nothing and completes at once; derived classes may override it.
            await Task.FromResult(true);

        }

        /// <summary>
        /// Displays the content.
        /// </summary>
        /// <returns>The content.</returns>
        /// <param name="id">Identifier.</param>
        internal async Task DisplayContent(long id) => await DisplayContent(id, false);

        /// <summary>
        /// Implemented by each derived class; the one-argument overload above forwards here with
        /// force set to false.
        /// </summary>
        internal abstract Task DisplayContent(long id, bool force);

        internal virtual void InsertMessage(MessageViewModel entry)
        {
            // A date header goes to index 0 only when the list is empty or starts with a header
            // from another day. Example: if the list starts with yesterday's header, today's
            // header goes to index 0 and the entry to index 1, above yesterday's; if it starts
            // with today's header, the entry goes straight to index 1.
            var previous = Elements?.FirstOrDefault();
            if (previous == null || (previous is GroupHeaderViewModel && previous.Timestamp.ToLocalTime().Date != DateTime.Now.ToLocalTime().Date))
            {
                Elements.Insert(0, new GroupHeaderViewModel { Timestamp = DateTime.Now.ToLocalTime().Date });
            }

            
            // The loader is switched on before the entry becomes visible, and InitViewModel then
            // runs on a background task without being awaited, so InsertMessage returns before the
            // entry is initialized.
            entry.setBackgroundLoader(true);

            Elements.Insert(1, entry);

            Task.Factory.StartNew(async () => await entry.InitViewModel());
        }
    }
}
