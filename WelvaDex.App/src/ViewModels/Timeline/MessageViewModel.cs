/*
 * Represents one timeline message for binding. It is filled either from a Message model through
 * InitFromModel, or with a few fields through FromData and completed later by InitViewModel, which
 * fetches the message by MessageId from the timeline service. The backgroundLoader flag, exposed
 * inverted as IsRemoteInstance, marks an instance still waiting for that fetch and blocks image
 * review and the options menu meanwhile. A long tap opens an action sheet to delete, edit, copy or
 * share the message, and deletion is announced to the rest of the app by sending
 * "timeline.removeMessage" with the MessageId. Author profile edits broadcast under
 * "profile.groupUser.edit" replace the Author on the main thread.
 */
using WelvaDex.App.Popups.Timeline;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Core;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Data.Models;
using FFImageLoading.Forms;
using Plugin.Share;
using Plugin.Share.Abstractions;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelvaDex.App.ViewModels.Timeline
{
    [Preserve(AllMembers = true)]
    public class MessageViewModel : TimelineEntryViewModel
    {
        /// <summary>
        /// Placeholder text kept until InitFromModel or FromData assigns Content.
        /// </summary>
        string _content = "Contenu du message";

        string _connectedUsers = string.Empty;

        public long MessageId;

        /// <summary>
        /// True while the message still has to be fetched. IsRemoteInstance reads and writes this
        /// flag inverted, and both ReviewImageCommand and ShowOptionsMenu refuse to act while it is
        /// set.
        /// </summary>
        bool backgroundLoader;

        int likeNumber, commentNumber;

        bool _deleting;

        /// <summary>
        /// Text shown while Deleting is true; setDeletedByOwner swaps it for the author-specific
        /// wording.
        /// </summary>
        string deletingText = "DELETING_POST".InternationalizeString();

        MediaViewModel media = null;

        bool _deleted;

        bool edited = false;

        /// <summary>
        /// Initial value only; InitFromModel replaces it with the local edit date, or with
        /// DateTime.MinValue when the message has no edition date.
        /// </summary>
        DateTime editDate = DateTime.MaxValue;

        /// <summary>
        /// Set for the whole run of ShowOptionsMenu, so the can-execute predicate of LongTapCommand
        /// returns false while the sheet is open.
        /// </summary>
        bool editing;

        ICommand longTapCommand;

        bool reviewing;

        ICommand reviewImageCommand;

        public MessageViewModel()
        {
            // Keeps the author current: a broadcast group user edit rebuilds Author only when its
            // Id matches this message's GroupUserId. The assignment is marshalled to the main
            // thread because it changes a bound property.
            MessagingServiceFactory.Current.Subscribe<GroupUser>("profile.groupUser.edit", (svc, groupUser) =>
            {
                if (groupUser.Id == Author?.GroupUserId)
                {
                    ThreadManagerFactory.ExecuteOnMainThread(() =>
                    {
                        Author = UserViewModel.FromUserInfos(groupUser);
                    });
                }
            });
        }

        /// <summary>
        /// Drops the profile edit subscription when the instance is finalized.
        /// </summary>
        ~MessageViewModel()
        {
            MessagingServiceFactory.Current.Unsubscribe<GroupUser>("profile.groupUser.edit");
        }

        /// <summary>
        /// Inverse of backgroundLoader: true once the message data is present, false while it still
        /// has to be loaded through InitViewModel.
        /// </summary>
        public bool IsRemoteInstance
        {
            get { return (!backgroundLoader); }
            set { SetProperty(ref backgroundLoader, !value); }
        }

        /// <summary>
        /// Copies a Message model into the bindable properties; a null model leaves the instance
        /// untouched, including a MessageId of 0.
        /// </summary>
        public void InitFromModel(Message msg)
        {
            if (msg == null)
            {
                return;
            }

            // Converted to local time before assignment, and the Timestamp setter then refreshes
            // the Time string.
            Timestamp = msg.CreationDate.ToLocalTime();

            // Attachment messages carry no text: Content is null whenever an attachment exists, so
            // text and media never both show.
            Content = msg.Attachment == null ? msg.Content : null;

            MessageId = msg.Id;
            
            Edited = msg.EditionDate.HasValue;

            // DateTime.MinValue stands for never edited. For example, a message with no
            // EditionDate gets Edited false and EditDate MinValue.
            EditDate = msg.EditionDate.HasValue ? msg.EditionDate.Value.ToLocalTime() : DateTime.MinValue;

            Author = UserViewModel.FromUserInfos(msg.Author);

            Media = MediaViewModel.FromResponse(msg.Attachment);
        }

        /// <summary>
        /// Builds a placeholder from pushed fields without a server call. IsRemoteInstance false
        /// sets backgroundLoader, so InitViewModel later fetches the full message. A media message
        /// gets an empty MediaViewModel typed image/jpeg and no Content.
        /// </summary>
        internal static MessageViewModel FromData(long messageId, long authorId, string message, string authorFirstname, string authorLastname, bool isMediaMessage)
        {
            return new MessageViewModel
            {
                MessageId = messageId,
                Author = new UserViewModel
                {
                    GroupUserId = authorId,
                    FirstName = authorFirstname,
                    LastName = authorLastname
                },
                IsRemoteInstance = false,
                Content = isMediaMessage ? null : message,
                Media = isMediaMessage ? new MediaViewModel { ContentType = "image/jpeg" } : null,
            };
        }

        /// <summary>
        /// Loads the full message once. It returns at once for an instance that is already
        /// populated; otherwise it fetches by MessageId and applies the result. The finally block
        /// marks the instance populated even when the fetch throws, so a later call does not retry,
        /// while the exception still reaches the caller.
        /// </summary>
        public override async System.Threading.Tasks.Task InitViewModel()
        {
            if (IsRemoteInstance)
            {
                return;
            }

            try
            {
                var msg = await Factory.Instantiate<ITimelineService>().GetMessageAsync(MessageId).ConfigureAwait(false);

                InitFromModel(msg);
            }
            finally
            {
                IsRemoteInstance = true;
            }
        }

        /// <summary>
        /// Writes the field directly, bypassing SetProperty, so no change notification is raised
        /// for IsRemoteInstance.
        /// </summary>
        internal void setBackgroundLoader(bool value)
        {
            backgroundLoader = value;
        }

        /// <summary>
        /// Handles a message its author deleted. It shows the deletion banner with author-specific
        /// text, then after 750 ms asks listeners to remove the message, leaving the banner visible
        /// for that time.
        /// </summary>
        internal void setDeletedByOwner()
        {
            DeletingText = "DELETING_POST_AUTHOR".InternationalizeString();

            Deleting = true;

            Task.Delay(750).ContinueWith(t =>
            {
                MessagingServiceFactory.Current.SendMessage("timeline.removeMessage", MessageId);
            });
        }

        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                SetProperty(ref _content, value);
            }
        }

        public int LikeNumber
        {
            get
            {
                return likeNumber;
            }
            set
            {
                SetProperty(ref likeNumber, value);
            }
        }

        public int CommentNumber
        {
            get
            {
                return commentNumber;
            }
            set
            {
                SetProperty(ref commentNumber, value);
            }
        }

        public string ConnectedUsers
        {
            get
            {
                return _connectedUsers;
            }
            set
            {
                SetProperty(ref _connectedUsers, value);
            }
        }

        public bool Deleting
        {
            get
            {
                return _deleting;
            }
            set
            {
                SetProperty(ref _deleting, value);
            }
        }

        public string DeletingText
        {
            get
            {
                return deletingText;
            }
            set
            {
                SetProperty(ref deletingText, value);
            }
        }

        public MediaViewModel Media
        {
            get
            {
                return media;
            }

            set
            {
                SetProperty(ref media, value);
            }
        }

        /// <summary>
        /// Any non-null Media counts, whether it is an image or another file.
        /// </summary>
        public bool IsMediaMessage
        {
            get
            {
                return Media != null;
            }
        }

        public bool IsMediaImage
        {
            get
            {
                return Media?.IsImage ?? false;
            }
        }

        /// <summary>
        /// Also true for text messages with no Media, because IsMediaImage is then false.
        /// </summary>
        public bool IsGenericFile
        {
            get
            {
                return !IsMediaImage;
            }
        }

        public bool Deleted
        {
            get
            {
                return _deleted;
            }

            set
            {
                SetProperty(ref _deleted, value);
            }
        }

        public bool Edited
        {
            get
            {
                return edited;
            }

            set
            {
                SetProperty(ref edited, value);
            }
        }

        public DateTime EditDate
        {
            get
            {
                return editDate;
            }

            set
            {
                SetProperty(ref editDate, value);
            }
        }

        /// <summary>
        /// Created lazily through ReturnCommand and cached in longTapCommand; disabled while the
        /// options menu is open.
        /// </summary>
        public ICommand LongTapCommand
        {
            get
            {
                return ReturnCommand(ref longTapCommand, async () => await ShowOptionsMenu(), () => !editing);
            }
        }

        /// <summary>
        /// Disabled while a review popup is being opened, or while the message is still a
        /// placeholder awaiting InitViewModel.
        /// </summary>
        public ICommand ReviewImageCommand
        {
            get
            {
                return ReturnCommand(ref reviewImageCommand, ReviewImageAction, () => !reviewing && !backgroundLoader);
            }
        }

        /// <summary>
        /// Only the author of a loaded message gets the menu: the Author's KeeperToken must equal
        /// the session user's Sub. Images offer only media deletion, and other messages offer
        /// delete, edit, copy and share. The returned label is compared with these titles to pick
        /// the action.
        /// </summary>
        async Task ShowOptionsMenu()
        {
            if (Author.KeeperToken != Session.Current.User.Sub || backgroundLoader)
            {
                return;
            }

            editing = true;

            try
            {
                var cancelTitle = "CANCEL".InternationalizeString();

                var deleteTitle = "DELETE_MESSAGE_ACTION".InternationalizeString(Core.Translate.Area.none);

                var deleteMediaAction = "DELETE_MEDIA_ACTION".InternationalizeString(Core.Translate.Area.none);

                var editTitle = "EDIT_MESSAGE_ACTION".InternationalizeString(Core.Translate.Area.none);

                var copyTitle = "Copy message";

                var shareTitle = "SHARE_MESSAGE_ACTION".InternationalizeString(Core.Translate.Area.none);

                string choice = string.Empty;

                if (IsMediaImage)
                {
                    var deleteMediaTitle = "DELETE_MEDIA_MESSAGE".InternationalizeString(Core.Translate.Area.none);

                    choice = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(null, cancelTitle, deleteMediaAction);
                }
                else
                {
                    choice = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(null, cancelTitle, deleteTitle, editTitle, copyTitle, shareTitle);
                }

                // A null choice matches no branch and so does nothing.
                if (choice == cancelTitle)
                {
                    return;
                }
                else if (choice == deleteTitle || choice == deleteMediaAction)
                {
                    // The deletion banner is raised before the confirmation sheet and lowered
                    // again if the user backs out.
                    Deleting = true;

                    var message = IsMediaImage ? "DELETE_MEDIA_MESSAGE".InternationalizeString(Core.Translate.Area.none) : "DELETE_MESSAGE".InternationalizeString(Core.Translate.Area.none);

                    var confirm = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(message, cancelTitle, "I_AM_SURE".InternationalizeString()).ConfigureAwait(false);

                    if(confirm == null || confirm == cancelTitle)
                    {
                        Deleting = false;

                        return;
                    }

                    // Removal itself is left to subscribers of timeline.removeMessage, which
                    // receive the MessageId.
                    MessagingServiceFactory.Current.SendMessage("timeline.removeMessage", MessageId);
                }
                else if (choice == copyTitle)
                {
                    DeviceInfosFactory.Instance.CopyToClipboard(Content);
                    ShowInfo("Content copied to clipboard !");
                }
                else if (choice == editTitle)
                {
					await CurrentNavigation.PushPopupOnMainThreadAsync(new EditMessagePopup(EditMessageViewModel.FromMessageViewModel(this)));
                }
                else if (choice == shareTitle)
                {
                    await CrossShare.Current.Share(new ShareMessage { Text = Content });
                }
            }
            catch (Exception se) { se.ToString(); }
            finally
            {
                // Reset on every outcome, including an exception, so the long tap works again.
                editing = false;
            }
        }

        /// <summary>
        /// Opens the full-size image popup with this message's media, timestamp and author. The
        /// push is not awaited, so reviewing is cleared as soon as the popup is requested, not when
        /// it closes.
        /// </summary>
        private void ReviewImageAction()
        {
            reviewing = true;

            try
            {
                ReviewMediaImageViewModel imageVM = new ReviewMediaImageViewModel(Media, Timestamp, Author);

                CurrentNavigation.PushPopupOnMainThreadAsync(new ReviewMediaImagePopup(imageVM));                
            }
            finally
            {
                reviewing = false;
            }
        }
    }
}
