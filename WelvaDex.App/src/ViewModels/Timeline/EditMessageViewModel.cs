/*
 * Backs a popup for editing an existing timeline message. FromMessageViewModel copies the shown
 * fields into a new instance and keeps a reference to the source entry. EditCommand sends the
 * edited content to the timeline service, writes the result back into that source entry, and
 * closes the popup. CancelCommand only closes the popup.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ServiceFactory = WelvaDex.App.Services.Factory;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Core.Extensions;
using WelvaDex.Data.Models;
using Xamarin.Forms;

namespace WelvaDex.App.ViewModels.Timeline
{
    public class EditMessageViewModel : MessageViewModel
    {
        /// <summary>
        /// Holds the same instance the timeline displays, so the writes in editMessageContentAction
        /// change the visible entry directly.
        /// </summary>
        private MessageViewModel originalObject;

        public ICommand cancelCommand;
        public ICommand editCommand;

        public ICommand CancelCommand
        {
            get => ReturnCommand(ref cancelCommand, async () => await this.closePopupAction());
        }

        public ICommand EditCommand
        {
            get => ReturnCommand(ref editCommand, async () => await this.editMessageContentAction());
        }

        private async Task editMessageContentAction()
        {
            // Sends only the id and the new text; the returned message supplies the authoritative
            // edit time.
            var message = await ServiceFactory.Instantiate<ITimelineService>().EditMessage(this.MessageId, this.Content);
            this.originalObject.Content = this.Content;
            this.originalObject.EditDate = message.EditionDate.Value.ToLocalTime();
            // Timestamp is also moved to the edit time, so the entry shows when it was edited
            // rather than when it was first posted.
            this.originalObject.Timestamp = message.EditionDate.Value.ToLocalTime();
            this.originalObject.Edited = true;
            // The popup closes only after the write-back, so the timeline already shows the change
            // when it reappears.
            await closePopupAction();
        }

        private async Task closePopupAction()
        {
            await this.CurrentNavigation.PopPopupOnMainThreadAsync();
        }
        
        /// <summary>
        /// Copies the author, content, timestamp and id, and links originalObject to msg itself
        /// rather than to a copy.
        /// </summary>
        internal static EditMessageViewModel FromMessageViewModel(MessageViewModel msg)
        {
            return new EditMessageViewModel
            {
                Author = msg.Author,
                Content = msg.Content,
                Timestamp = msg.Timestamp,
                MessageId = msg.MessageId,
                originalObject = msg
            };
        }
        

    }
}
