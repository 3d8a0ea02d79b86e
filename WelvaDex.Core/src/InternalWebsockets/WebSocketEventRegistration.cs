/*
 * Dictionary key for websocket listeners; two keys are equal when CallerName matches ignoring case
 * and MessageType is the same Type.
 */
using System;
namespace WelvaDex.Core.InternalWebsockets
{
    public class WebSocketEventRegistration : IEquatable<WebSocketEventRegistration>
    {
        public string CallerName { get; set; }
        public Type MessageType { get; set; }

        /// <summary>
        /// XOR of both hashes. On and Off lowercase CallerName before building keys, which keeps
        /// equal keys hashing alike.
        /// </summary>
        public override int GetHashCode()
        {
            return CallerName.GetHashCode() ^ MessageType.GetHashCode();   
        }

        public override bool Equals(object obj) => Equals(obj as WebSocketEventRegistration);
        public bool Equals(WebSocketEventRegistration other)
        {
            return !(other is null) &&
                   CallerName.ToLower().Equals(other.CallerName.ToLower()) &&
                   MessageType == other.MessageType;
        }

        /// <summary>
        /// Two nulls are equal and a single null is not; otherwise Equals decides, and it also
        /// returns false for a null right side.
        /// </summary>
        public static bool operator==(WebSocketEventRegistration first, WebSocketEventRegistration second)
        {
            if (first is null)
            {
                if (second is null)
                {
                    return true;
                }

                return false;
            }
            
            return first.Equals(second);
        }
        public static bool operator!=(WebSocketEventRegistration first, WebSocketEventRegistration second) => !(first == second);
    }
}
