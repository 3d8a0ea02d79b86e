/*
 * Async group operations: creating, listing, reading and renaming groups, managing their users and
 * roles, and uploading or removing the group logo. A lighter SimplifiedGroup can be fetched
 * instead of the full Group.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System;
using WelvaDex.Data.Models;

namespace WelvaDex.Data.Source
{
    public interface IGroupService : ISource
    {
        /// <summary>
        /// Permet de créer un nouveau groupe
        /// </summary>
        Task<Group> CreateGroup(string name, GroupKind kind);

        Task<SimplifiedGroup> GetSimplifiedGroup(long groupId);

        Task<GroupUser> GetUserInfosForGroup(long groupId);

        /// <summary>
        /// Permet de récupérer la liste des groupes
        /// </summary>
        Task<IEnumerable<Group>> GetList();

        Task<Group> GetGroup(long id);

        Task<Group> RenameGroup(long id, string name);

        Task RemoveUser(long id);

        Task<IEnumerable<GroupUser>> GetUserList(long id);

        Task<GroupUser> ChangeUserRole(long id, GroupRoleKind groupUserRole);

        Task<Group> RemoveLogo(long groupId);

        Task<Group> PostLogoFile(long groupId, Stream fileStream, string filePath);

        /// <summary>
        /// Same logo upload as the three-argument overload, but passes progress as a double to
        /// onProgress and a bool to onComplete.
        /// </summary>
        Task<Group> PostLogoFile(long groupId, Stream fileStream, string filePath, Action<double> onProgress, Action<bool> onComplete);
    }
}
