/*
 * Bodies for creating a group with a name and kind, renaming a group, and changing a member's
 * role.
 */
using WelvaDex.Data.Models;

namespace WelvaDex.Data.Api.Requests.Group
{
    public class CreateGroupRequest
    {
        public string Name { get; set; }
        public GroupKind Kind { get; set; }
    }

    public class RenameGroupRequest
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Id is the group user (membership) id.
    /// </summary>
    public class ChangeUserRoleRequest
    {
        public long Id { get; set; }
        public GroupRoleKind NewRole { get; set; }
    }
}
