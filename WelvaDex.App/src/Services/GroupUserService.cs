/*
 * Forwards group-member profile changes to the group-user data service: the summary text, and
 * uploading or removing the avatar image.
 */
using System;
using System.Threading.Tasks;
using WelvaDex.Data.Models;
using WelvaDex.Data.Source;

namespace WelvaDex.App.Services
{
    public class GroupUserService : ServiceBase<IGroupUserService>, WelvaDex.App.Services.Interfaces.IGroupUserService
    {
        public async Task<GroupUser> UpdateGroupUserSummary(long groupUserId, string summary)
        {
            return await service.UpdateGroupUserSummary(groupUserId, summary);
        }

        public async Task PutImage(long groupUserId, System.IO.Stream fileStream, string filePath)
        {
            // Uploads without progress or completion callbacks.
            await PutImage(groupUserId, fileStream, filePath, null, null);
        }

        public async Task PutImage(long groupUserId, System.IO.Stream fileStream, string filePath, Action<double> onProgress, Action<bool> onComplete)
        {
            // An id of 0 returns at once. Nothing is uploaded, and neither callback is invoked.
            if (groupUserId==0) return;
            await service.PostAvatarFile(groupUserId, fileStream, filePath, onProgress, onComplete);
        }

        public async Task<GroupUser> RemoveImage(long groupUserId)
        {
            // An id of 0 yields null without calling the data service.
            if (groupUserId == 0) return null;
            return await service.RemoveAvatar(groupUserId).ConfigureAwait(false);
        }

    }
}
