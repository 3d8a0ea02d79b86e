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
    /// Removals run on the main thread; a pushed popup gets Appearing there, a removed one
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
        /// The popup is on the stack at once: a caller may look for it before the main thread runs.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (stack)
            {
                if (stack.Contains(page))
                    throw new InvalidOperationException("The popup is already on the popup stack.");

                stack.Add(page);
            }

            return Device.InvokeOnMainThreadAsync(() => page.SendAppearing());
        }

        public Task PopAsync(bool animate = true)
        {
            return Device.InvokeOnMainThreadAsync(() =>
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
            return Device.InvokeOnMainThreadAsync(() =>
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
            return Device.InvokeOnMainThreadAsync(() =>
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
