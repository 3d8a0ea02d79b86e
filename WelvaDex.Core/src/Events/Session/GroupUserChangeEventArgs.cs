/*
 * Carries a display name for a group user change; unlike its siblings, it does not derive from
 * EventArgs.
 */
namespace WelvaDex.Core.Events.Session
{
    public class GroupUserChangeEventArgs
    {

        public GroupUserChangeEventArgs(string displayName)
        {
            this.DisplayName = displayName;
        }

        public string DisplayName { get; private set; }




    }
}
