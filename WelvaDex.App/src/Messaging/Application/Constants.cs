/*
 * Holds one message-name string constant for the application area, under the app prefix.
 */
namespace WelvaDex.App.Messaging.Application
{
    public static class Constants
    {
        public const string APP_CONNECTION_STATE_CHANGE = "app.connection.state.change";
    }
}
