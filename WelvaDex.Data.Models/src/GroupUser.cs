/*
 * Models a user inside a group, with name, picture, role, a linked Upper, a summary and a deletion
 * flag, plus a list type for several of them.
 */
using System.Collections.Generic;

namespace WelvaDex.Data.Models
{
    public class GroupUserCollection : List<GroupUser>, IModelBase
    { }

    public class GroupUser : ModelBase
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Media Picture { get; set; }
        public GroupRoleKind Role { get; set; }
        public Upper Upper { get; set; }
        public string Summary { get; set; }
        public bool Deleted { get; set; }
    }

    public enum GroupRoleKind
    {
        none = 0,
        owner = 1,
    }
}
