/*
 * Thrown with a fixed message when the device has no internet connection.
 */
using System;

namespace WelvaDex.Core.Exceptions
{
    public class NotConnectedDeviceException : Exception
    {
        public NotConnectedDeviceException() : base("Device has no internet connection") { }
    }
}
