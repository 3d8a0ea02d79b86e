/*
 * Uploads a picked image as the logo of the session's current group. SendFile passes the file's
 * rotated stream and path to the group service, feeding progress values into Progression and the
 * success flag into OnComplete.
 */
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.ViewModels.Popups;
using WelvaDex.Core;
using WelvaDex.Data.Models;
using FFImageLoading;
using System;
using System.Threading.Tasks;

namespace WelvaDex.App.ViewModels.Group
{
    public class GroupSelectorPopupViewModel : ImageSelectorPopupViewModel
    {
        public GroupSelectorPopupViewModel(Action<bool> onComplete) : base(onComplete)
        {
        }

        public override string Title => "ATTACHMENT_SOURCE".InternationalizeString(Core.Translate.Area.groups);

        protected override async Task SendFile(Plugin.Media.Abstractions.MediaFile file)
        {
            await Factory.Instantiate<IGroupService>().PutImage(
                Application.Current.Session.Group.Id,
                file.GetStreamWithImageRotatedForExternalStorage(),
                file.Path,
                (p) => Progression = p,
                (b) => OnComplete?.Invoke(b));
        }
    }
}
