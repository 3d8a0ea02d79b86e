/*
 * Wraps a user for display, built either from a KeeperUser or from a GroupUser, which is also
 * reachable through a TopicMember. The GroupUser path fills the id, names, email, token, creation
 * date, avatar and pending status, while the KeeperUser path fills only token, names and email.
 * DisplayName is computed from the names and pending status on each read.
 */
using Newtonsoft.Json;

using WelvaDex.Data.Models;
using System;

namespace WelvaDex.App.ViewModels
{
    /// <summary>
    /// Gives the avatar converter Avatar and DisplayName by nameof, so renames stay in step.
    /// </summary>
    [Converters.AvatarConverter(nameof(Avatar), nameof(DisplayName))]
    public class UserViewModel : ViewModelBase, IInitializableFromModel<Data.Models.GroupUser>
    {
        public long GroupUserId { get; internal set; }


        private string _authId;
        public string KeeperToken
        {
            get => _authId;
            set => SetProperty(ref _authId, value);
        }


        
        private string firstName;

        public string FirstName
        {
            get => firstName;
            set => SetProperty(ref firstName, value);
        }


        private string lastName;

        public string LastName
        {
            get => lastName;
            set => SetProperty(ref lastName, value);
        }


        private string email;

        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }


        /// <summary>
        /// Pending users show a localized placeholder; otherwise the two names are joined with a
        /// space and null parts become empty, so two null names give a single space and LastName
        /// "doe" shows as "DOE".
        /// </summary>
        public string DisplayName => !IsPendingUpper
                                  ? $"{FirstName?.ToUcFirst()} {LastName?.ToUpper()}"
                                  : Core.Resources.Localization.AppTranslations.PENDING_USER_DISPLAY_NAME;

        private bool hasGroupAvatar;

        public bool HasGroupAvatar
        {
            get => hasGroupAvatar;
            set => SetProperty(ref hasGroupAvatar, value);
        }


        private bool isPendingUpper;

        public bool IsPendingUpper
        {
            get => isPendingUpper;
            set => SetProperty(ref isPendingUpper, value);
        }


        private DateTime creationDate;

        public DateTime CreationDate
        {
            get => creationDate;
            set => SetProperty(ref creationDate, value);
        }


        private MediaViewModel avatar;

        public MediaViewModel Avatar
        {
            get => avatar;
            set => SetProperty(ref avatar, value);
        }


        public static UserViewModel FromUserInfos(KeeperUser infos)
        {
            // A null KeeperUser yields null, while a null GroupUser in the overloads below yields
            // an empty UserViewModel instead.
            if (infos == null)
                return null;

            return new UserViewModel
            {
                KeeperToken = infos.Sub,
                FirstName = infos.Firstname,
                LastName = infos.Lastname,
                Email = infos.Email
            };
        }

        /// <summary>
        /// A null member forwards null, so the result is an empty instance, not null.
        /// </summary>
        public static UserViewModel FromUserInfos(TopicMember topicMember) => FromUserInfos(topicMember?.GroupUser);

        public static UserViewModel FromUserInfos(GroupUser groupUser)
        {
            var result = new UserViewModel();
            result.InitializeFromModel(groupUser);
            return result;
        }

        public virtual void InitializeFromModel(GroupUser response)
        {
            if (response == null) return;
            GroupUserId = response.Id;
            Email = response.Upper?.Email;
            KeeperToken = response.Upper?.KeeperToken;
            FirstName = response.FirstName;
            LastName = response.LastName;
            CreationDate = response.CreationDate;
            HasGroupAvatar = response.Picture != null;
            // A null Upper or a whitespace-only token counts as not pending; the ?? turns a
            // missing token into an empty string before the check.
            IsPendingUpper = !string.IsNullOrWhiteSpace(response.Upper?.PendingCreationToken ?? string.Empty);
            // HasGroupAvatar and Avatar both follow Picture, and FromResponse returns null when
            // Picture is null.
            Avatar = MediaViewModel.FromResponse(response.Picture);
        }
    }
}
