/*
 * Backs one user row in a topic's owner or member list. The three flags tell the view which
 * actions to offer. Each command only invokes the matching Action if one is set. The view model
 * that creates the row supplies the flags and actions, so it decides what delete, promote and
 * demote actually do.
 */
using WelvaDex.App.ViewModels.Topic;
using WelvaDex.Data.Models;
using System;

namespace WelvaDex.App.ViewModels.Topic
{
    public class EditableUserViewModel : UserViewModel, IInitializableFromModel<GroupUser>
    {
        bool isDeletable = false;
        bool canBecomeOwner = false;
        bool canBecomeMember = false;

        public bool IsDeletable
        {
            get => isDeletable;
            set => SetProperty(ref isDeletable, value);
        }

        public bool CanBecomeOwner
        {
            get => canBecomeOwner;
            set => SetProperty(ref canBecomeOwner, value);
        }
        public bool CanBecomeMember
        {
            get => canBecomeMember;
            set => SetProperty(ref canBecomeMember, value);
        }

        /// <summary>
        /// The commands read these properties when they run, not when they are created, so actions
        /// assigned after the commands exist still take effect, and a null action makes its command
        /// do nothing.
        /// </summary>
        public Action DeleteAction { get; set; }
        public Action BecomeOwnerAction { get; set; }
         public Action BecomeMemberAction { get; set;}


        System.Windows.Input.ICommand deleteCommand;
        public System.Windows.Input.ICommand DeleteCommand => ReturnCommand(ref deleteCommand, 
            () => DeleteAction?.Invoke());

        System.Windows.Input.ICommand becomeMemberCommand;
        public System.Windows.Input.ICommand BecomeMemberCommand => ReturnCommand(ref becomeMemberCommand, 
            () => BecomeMemberAction?.Invoke());

        System.Windows.Input.ICommand becomeOwnerCommand;
        public System.Windows.Input.ICommand BecomeOwnerCommand => ReturnCommand(ref becomeOwnerCommand, 
            () => BecomeOwnerAction?.Invoke());

    }
}
