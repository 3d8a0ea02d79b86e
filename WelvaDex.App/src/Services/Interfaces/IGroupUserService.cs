/*
 * Declares group-user operations keyed by group-user id: updating the summary, and setting or
 * removing the image. RemoveImage returns a GroupUser, while PutImage returns a bare Task.
 */
using WelvaDex.Data.Models;
using System;
using System.IO;
using System.Threading.Tasks;

namespace WelvaDex.App.Services.Interfaces
{
    public interface IGroupUserService : IServiceBase
    {
        Task<GroupUser> UpdateGroupUserSummary(long groupUserId, string summary);
        Task PutImage(long groupUserId, Stream fileStream, string filePath);
        Task PutImage(long groupUserId, Stream fileStream, string filePath, Action<double> onProgress, Action<bool> onComplete);
        Task<GroupUser> RemoveImage(long groupUserId);
    }
}
