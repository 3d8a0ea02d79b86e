// Stand-in for package Xam.Plugin.Connectivity: entry point of the device's connectivity.
using System;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        private static readonly Lazy<ConnectivityImplementation> implementation = new Lazy<ConnectivityImplementation>(() => new ConnectivityImplementation());

        public static bool IsSupported => true;

        public static IConnectivity Current => implementation.Value;
    }
}
