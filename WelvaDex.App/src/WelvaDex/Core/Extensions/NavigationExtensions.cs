/*
 * Wraps Xamarin.Forms modal navigation and Rg.Plugins.Popup popup navigation so that each push or
 * pop is handed to ThreadManagerFactory.ExecuteOnMainThread through the shared ExecuteAction
 * helper. The overloads without an animate flag forward to their counterparts with animate set to
 * true. Popup calls go through the global PopupNavigation.Instance, whatever INavigation they are
 * called on. Modal calls use the given INavigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelvaDex.Core.Utils.Device;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace WelvaDex.Core.Extensions
{
    public static class NavigationExtensions
    {
        /// <summary>
        /// Exceptions thrown while dispatching or running the action are caught and passed to
        /// Application.Current.PropagateException with a location tag, so callers never see them.
        /// The returned task is already completed with true and does not wait for the navigation
        /// call inside the action.
        /// </summary>
        static Task ExecuteAction(Action actionToExecute)
        {
            try
            {
                ThreadManagerFactory.ExecuteOnMainThread(actionToExecute);
            }
            catch (Exception ex)
            {
                Application.Current.PropagateException(ex, new Dictionary<string, string> { { "location", "NavigationExtensions.ExecuteAction" } });
            }

            return Task.FromResult(true);
        }

        public static Task PushPopupOnMainThreadAsync(this INavigation sender, Rg.Plugins.Popup.Pages.PopupPage popup)
        {
            return sender.PushPopupOnMainThreadAsync(popup, true);
        }

        public static Task PushPopupOnMainThreadAsync(this INavigation sender, Rg.Plugins.Popup.Pages.PopupPage popup, bool animate)
        {
            return ExecuteAction(() => { PopupNavigation.Instance.PushAsync(popup, animate); });
        }

        public static Task PopPopupOnMainThreadAsync(this INavigation sender)
        {
            return sender.PopPopupOnMainThreadAsync(true);
        }

        public static Task PopPopupOnMainThreadAsync(this INavigation sender, bool animate)
        {
            // With an empty popup stack nothing is dispatched, and the caller gets a completed
            // task holding false.
            if (PopupNavigation.Instance.PopupStack.Count == 0)
                return Task.FromResult(false); ;

            return ExecuteAction(() => { PopupNavigation.Instance.PopAsync(animate); });
        }

        public static Task PopPopupOnMainThreadAsync(this INavigation sender, Rg.Plugins.Popup.Pages.PopupPage popup)
        {
            return sender.PopPopupOnMainThreadAsync(popup, true);
        }

        public static Task PopPopupOnMainThreadAsync(this INavigation sender, Rg.Plugins.Popup.Pages.PopupPage popup, bool animate)
        {
            // Only a popup that is currently on the stack is removed. For any other popup the
            // method returns false without dispatching anything.
            if (!PopupNavigation.Instance.PopupStack.Contains(popup))
                return Task.FromResult(false); ;

            return ExecuteAction(() => { PopupNavigation.Instance.RemovePageAsync(popup, animate); });
        }

        public static Task PopAllPopupOnMainThreadAsync(this INavigation sender)
        {
            return sender.PopAllPopupOnMainThreadAsync(true);
        }

        public static Task PopAllPopupOnMainThreadAsync(this INavigation sender, bool animate)
        {
            return ExecuteAction(() => { PopupNavigation.Instance.PopAllAsync(animate); });
        }



        public static Task PushModalOnMainThreadAsync(this INavigation sender, Page modal)
        {
            return sender.PushModalOnMainThreadAsync(modal, true);
        }

        public static Task PushModalOnMainThreadAsync(this INavigation sender, Page modal, bool animate)
        {
            return ExecuteAction(() => { sender.PushModalAsync(modal, animate); });
        }

        public static Task PopModalOnMainThreadAsync(this INavigation sender)
        {
            return sender.PopModalOnMainThreadAsync(true);
        }

        public static Task PopModalOnMainThreadAsync(this INavigation sender, bool animate)
        {
            return ExecuteAction(() => { sender.PopModalAsync(animate); });
        }

        public static Task PopAllModalOnMainThreadAsync(this INavigation sender)
        {
            return sender.PopAllModalOnMainThreadAsync(true);
        }

        public static Task PopAllModalOnMainThreadAsync(this INavigation sender, bool animate)
        {
            // The count is read once before the loop, and one pop is dispatched per modal page.
            // For example, three modals queue three PopModalAsync actions.
            for (var count = sender.ModalStack.Count; count > 0; count--)
            {
                ExecuteAction(() => { sender.PopModalAsync(animate); });
            }

            // The result is whether ModalStack is empty at the moment this line runs.
            return Task.FromResult(sender.ModalStack.Count == 0);
        }
    }
}
