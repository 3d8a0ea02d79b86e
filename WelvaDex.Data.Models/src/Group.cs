/*
 * Extends SimplifiedGroup with a description, users, topics and counts; TopicsCount and
 * UppersCount are stored values and are not computed from the lists.
 */
using System.Collections.Generic;

namespace WelvaDex.Data.Models
{
    public class GroupCollection : List<Group>, IModelBase
    { }

    public class Group : SimplifiedGroup
    {
        public string Description { get; set; }

        public IEnumerable<GroupUser> Uppers { get; set; }

        public IEnumerable<Topic> Topics { get; set; }

        public long TopicsCount { get; set; }

        public long UppersCount { get; set; }
    }
}
