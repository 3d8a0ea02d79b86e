/*
 * Plain data holder for a group's display name, picture id and group id.
 */
namespace WelvaDex.Core.History
{
    public class GroupHistory
    {
        public string DisplayName { get; set; }

        public string PictureId { get; set; }

        public long GroupId { get; set; }
    }
}
