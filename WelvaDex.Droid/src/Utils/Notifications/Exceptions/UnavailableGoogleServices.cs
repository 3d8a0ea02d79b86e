/*
 * Exception type that carries only a message, with no state beyond the base Exception.
 */
using System;
namespace WelvaDex.Droid.Utils.Notifications.Exceptions
{
    public class UnavailableGoogleServices : Exception
    {
        public UnavailableGoogleServices(string message)
            : base(message)
        {
        }
    }
}
