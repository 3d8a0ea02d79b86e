/*
 * Wraps a group user as a chat list entry. Tapping it broadcasts "chatroom.moveToDiscussion" with
 * the stored model, and an open chat room handles that message by swapping its user and reloading
 * in place. Entries are meant to be built through FromModel.
 */
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.ViewModels.Timeline;
using WelvaDex.App.Views;
using WelvaDex.Core.Utils;
using WelvaDex.Data.Models;
using System.Windows.Input;
using Xamarin.Forms;

namespace WelvaDex.App.ViewModels.Chat
{
    /// <summary>
    /// Chat list entry for a group user that keeps the source model for later navigation.
    /// </summary>
    public class UserDiscussionViewModel : AvailableUserViewModel
    {
        public GroupUser GroupUser { get; private set; }

        #region Commands

        private ICommand tapCommand;
        /// <summary>
        /// The command is created on first read and the same instance is returned after that.
        /// </summary>
        public ICommand TapCommand => this.tapCommand ??
               (this.tapCommand = new Command(this.OnTapElementAsync));

        #endregion

        #region Methods

        private void OnTapElementAsync()
        {
            // GroupUser stays null until InitializeFromModel has run, so a tap before that sends
            // null as the payload.
            MessagingServiceFactory.Current.SendMessage("chatroom.moveToDiscussion", GroupUser);
        }

        public override void InitializeFromModel(GroupUser response)
        {
            base.InitializeFromModel(response);
            // The base class fills the shared user fields first, and the raw model is then kept as
            // the tap payload.
            GroupUser = response;
        }

        public static UserDiscussionViewModel FromModel(GroupUser groupUser)
        {
            var vm = new UserDiscussionViewModel();
            vm.InitializeFromModel(groupUser);
            // Entries built here always start as offline.
            vm.SetAvailability(UserAvailability.Offline);

            return vm;
        }

        #endregion
    }
}
