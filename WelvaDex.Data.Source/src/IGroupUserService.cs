/*
 * Async edits to a group user's profile: its summary text and its avatar, which can be removed or
 * uploaded from a stream.
 */
using WelvaDex.Data.Models;
using System.IO;
using System;
using System.Threading.Tasks;

namespace WelvaDex.Data.Source
{
    public interface IGroupUserService : ISource
    {
        Task<GroupUser> UpdateGroupUserSummary(long groupUserId, string summary);

        Task<GroupUser> RemoveAvatar(long groupUserId);

        Task<GroupUser> PostAvatarFile(long groupUserId, Stream fileStream, string filePath);

        /// <summary>
        /// Avatar upload overload that also reports progress and completion to the given callbacks.
        /// </summary>
        Task<GroupUser> PostAvatarFile(long groupUserId, Stream fileStream, string filePath, Action<double> onProgress, Action<bool> onComplete);
    }
}
