/*
 * Supplies the Path that MessageBase.ToPayload writes. It is allowed once per class and is not
 * inherited, so every outgoing subclass needs its own.
 */
using System;

namespace WelvaDex.Core.InternalWebsockets.Messages
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class MessageDefinitionAttribute : Attribute
    {
        public string Path { get; private set; }

        public MessageDefinitionAttribute(string path)
        {
            Path = path;
        }
    }
}
