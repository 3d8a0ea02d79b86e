/*
 * Role values none and owner, with the same numbers as GroupRoleKind and TopicRoleKind.
 */
namespace WelvaDex.Data.Models
{
    public enum UserRole
    {
        none = 0,
        owner = 1,
    }
}
