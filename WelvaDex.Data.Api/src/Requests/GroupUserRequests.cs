/*
 * Body carrying the new summary for a group user.
 */
namespace WelvaDex.Data.Api.Requests.GroupUser
{
    public class GroupUserUpdateRequest
    {
        public string Summary { get; set; }
    }
}
