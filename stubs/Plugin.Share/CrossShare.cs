// Stand-in for package Plugin.Share: entry point of the device's share sheet.
using System;
using Plugin.Share.Abstractions;

namespace Plugin.Share
{
    public static class CrossShare
    {
        private static readonly Lazy<ShareImplementation> implementation = new Lazy<ShareImplementation>(() => new ShareImplementation());

        /// <summary>
        /// What the share sheet does with a message; the device or a test may set it. By default
        /// the message is printed on the console.
        /// </summary>
        public static Action<ShareMessage> ShareHandler { get; set; } = message => Console.WriteLine($"[share] {message.Text}");

        public static IShare Current => implementation.Value;
    }
}
