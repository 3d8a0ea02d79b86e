/*
 * Carries no data beyond EventArgs; raising the event is the signal.
 */
using System;
namespace WelvaDex.Core.Push.Events
{
    public class UnregisterDeviceEventArgs : EventArgs
    {
        public UnregisterDeviceEventArgs()
        {
        }
    }
}
