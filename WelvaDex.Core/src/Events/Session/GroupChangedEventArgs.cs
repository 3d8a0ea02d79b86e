/*
 * Event data for a group switch, carrying the previous and the new group identifiers, both fixed
 * at construction.
 */
using System;
namespace WelvaDex.Core.Events.Session
{
    public class GroupChangedEventArgs : EventArgs
    {
        public GroupChangedEventArgs(long oldGroupId, long newGroupId)
        {
            this.OldGroupId = oldGroupId;
            this.NewGroupId = newGroupId;
        }

        public long OldGroupId { get; private set; }

        public long NewGroupId { get; private set; }
    }
}
