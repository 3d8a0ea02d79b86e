// Stand-in for package Rg.Plugins.Popup: the stack of open popups, which the host shows above the app's pages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// Changes to the stack run on the main thread; a pushed popup gets Appearing, a removed one
    /// Disappearing. The animate arguments are accepted and nothing moves.
    /// </summary>
    public class PopupNavigation
    {
        private readonly List<PopupPage> stack = new List<PopupPage>();

        private PopupNavigation()
        {
        }

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>
        /// On the main thread the change is made at once (the next line sees it in PopupStack);
        /// from another thread it is posted to the main thread.
        /// </summary>
        private static Task OnMainThread(Action action)
        {
            if (Device.IsInvokeRequired)
                return Device.InvokeOnMainThreadAsync(action);
            try { action(); return Task.CompletedTask; }
            catch (Exception ex) { return Task.FromException(ex); }
        }

        /// <summary>
        /// The open popups, bottom first, the one on top last. A copy: later pushes and pops do
        /// not change it.
        /// </summary>
        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (stack)
                    return stack.ToArray();
            }
        }

        /// <summary>
        /// The popup is on the stack when this returns (callers look for it right away); it gets
        /// Appearing on the main thread.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (stack)
            {
                if (stack.Contains(page))
                    return Task.FromException(new InvalidOperationException("The popup is already on the popup stack."));

                stack.Add(page);
            }

            return OnMainThread(() => page.SendAppearing());
        }

        public Task PopAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                PopupPage page;
                lock (stack)
                {
                    page = stack.LastOrDefault();
                    if (page == null)
                        throw new InvalidOperationException("The popup stack is empty.");

                    stack.RemoveAt(stack.Count - 1);
                }

                page.SendDisappearing();
            });
        }

        public Task PopAllAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                PopupPage[] pages;
                lock (stack)
                {
                    pages = stack.ToArray();
                    stack.Clear();
                }

                // The one on top goes first.
                foreach (var page in pages.Reverse())
                    page.SendDisappearing();
            });
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            return OnMainThread(() =>
            {
                lock (stack)
                {
                    if (!stack.Remove(page))
                        throw new InvalidOperationException("The popup is not on the popup stack.");
                }

                page.SendDisappearing();
            });
        }
    }
}
