using Xamarin.Forms;

namespace WelvaDex.Core.UI.Messaging
{
    /// <summary>
    /// Internal notification interface, don't use this instance outside framework library.
    /// Instead, when notification is needed, use <see cref="MessageCenter"/>
    /// </summary>
    public interface IInternalNotification
    {
        /// <summary>
        /// Prepares notification styled depended on <see cref="Notification"/> and shows notification 
        /// </summary>
        /// <param name="message"></param>
        void ShowNotification(string message);
        /// <summary>
        /// Similar to <see cref="ShowNotification(string, NotificationOptions)"/> differences are; this one doesn't require
        /// notification options (position, duration) instead they are taken as default options, 
        /// and it allows to define animation type for notification
        /// </summary>
        /// <param name="message">Message to be shown on notification</param>
        /// <param name="animation">Shows notification with specified animation type <see cref="NotificationAnimation"/></param>
        void ShowNotification(string message, NotificationAnimation animation);
        /// <summary>
        /// Shows notification with custom text color and duration
        /// </summary>
        /// <param name="message">Message to be shown on notification</param>
        /// <param name="options">Contatins duration (seconds) and caption color information for notification</param>
        void ShowNotification(string message, NotificationOptions options);
    }

    /// <summary>
    /// Where a notification is placed on screen. Members keep their lowercase names, so renaming
    /// them changes any code or text that refers to them by name.
    /// </summary>
    public enum NotificationPostion
    {
        /// <summary>
        /// Listed first, so it is the value of a default-initialized NotificationPostion.
        /// </summary>
        bottom,
        top
    }

    /// <summary>
    /// Entrance animations that can be passed to the overload of ShowNotification that uses default
    /// position and duration.
    /// </summary>
    public enum NotificationAnimation
    {
        fadeInFadeOut,
        slideFromBottomToTop,
        slideFromBottomBackToBottom,
        slideFromLeftToRight,
        slideFromRightToLeft
    }
}
