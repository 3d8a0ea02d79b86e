/*
 * Defines join flags and the group voice contract: Initialize with a conference-events receiver,
 * Connect with login, password and host, Join a room with optional listen-only, then leave it or
 * close.
 */
using System;

namespace WelvaDex.Core
{
    [Flags]
    public enum JoinOptions {
        none = 0,

        listenOnly = 1
    }

    public interface IGroupVoiceInteraction
    {
        void Initialize(ITopicVoiceConferenceEvents topicVoiceConferenceEvents);

        bool IsConnected();

        bool Connect(
            string login,
            string password,
            string host);

        void CloseConnection();

        void Join(string roomNumber, JoinOptions options = JoinOptions.none);

        void LeftCurrentRoom();
    }
}
