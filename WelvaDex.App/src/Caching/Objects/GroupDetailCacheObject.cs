/*
 * Bundles a group with its topics and group users so one object holds a group's cached details.
 */
using System.Collections.Generic;
using WelvaDex.Data.Models;

namespace WelvaDex.App.Caching.Objects
{
    public class GroupDetailCacheObject
    {
        public Group Group { get; set; }

        public IEnumerable<Topic> Topics { get; set; }

        public IEnumerable<GroupUser> GroupUsers { get; set; }

    }
}
