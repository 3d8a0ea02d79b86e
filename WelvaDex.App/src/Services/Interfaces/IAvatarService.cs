/*
 * Declares asynchronous avatar lookups that return raw bytes for a display name with an email, a
 * KeeperUser, or a GroupUser. Each form has an overload taking height and width, and the GroupUser
 * form also has one with a filled flag.
 */
using System.Threading.Tasks;
using WelvaDex.Data.Models;

namespace WelvaDex.App.Services.Interfaces
{
    public interface IAvatarService : IServiceBase
    {
        Task<byte[]> GetAvatar(string displayName, string email);
        Task<byte[]> GetAvatar(string displayName, string email, int height, int width);

        Task<byte[]> GetAvatar(KeeperUser user);
        Task<byte[]> GetAvatar(KeeperUser user, int height, int width);

        Task<byte[]> GetAvatar(GroupUser user);
        Task<byte[]> GetAvatar(GroupUser user, int height, int width);
        Task<byte[]> GetAvatar(GroupUser user, int height, int width, bool filled);
    }
}
