
/*
 * Contract for a SIP connection: set up with server and credentials, join or leave rooms, close,
 * and compare a server and user with the current ones.
 */
namespace WelvaDex.Core
{
    public interface ISIPConnection
    {
        void Setup(
            string serverIP,
            string userName,
            string password);

        void CloseConnection();
        void Join(string roomNumber);
        void LeftCurrentRoom();
        bool IsSameUserAndDomain(string server, string user);
    }
}
