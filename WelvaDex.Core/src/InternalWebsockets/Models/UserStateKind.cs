/*
 * Presence states for a user, with none as the zero default.
 */
namespace WelvaDex.Core.InternalWebsockets.Models
{
    public enum UserStateKind
    {
        none = 0,

        available = 1,

        away = 2,

        busy = 3, 

        offline = 4
    }
}
