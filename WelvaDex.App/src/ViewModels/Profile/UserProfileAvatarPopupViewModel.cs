/*
 * Uploads an image chosen in the selector popup as the current session's group user avatar, with
 * the popup's title translated from the profile area.
 */
using System;
using System.Threading.Tasks;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.ViewModels.Popups;
using WelvaDex.Core;
using WelvaDex.Core.Extensions;
using Plugin.Media.Abstractions;

namespace WelvaDex.App.ViewModels.Profile
{
    public class UserProfileAvatarPopupViewModel : ImageSelectorPopupViewModel
    {
        public UserProfileAvatarPopupViewModel(Action<bool> onComplete) : base(onComplete)
        {
        }

        public override string Title => "ATTACHMENT_SOURCE".InternationalizeString(Core.Translate.Area.profile);

        /// <summary>
        /// The image stream is rotated for external storage before upload, and the file path is
        /// passed with it; the upload targets the group user id in the session.
        /// </summary>
        protected override async Task SendFile(MediaFile file)
        {
            // Upload progress updates Progression, and the result flag is passed to the completion
            // callback supplied to the popup.
            await Factory.Instantiate<IGroupUserService>().PutImage(Application.Current.Session.GroupUser.Id, file.GetStreamWithImageRotatedForExternalStorage(), file.Path, p => this.Progression = p, b => OnComplete?.Invoke(b));
        }
    }
}
