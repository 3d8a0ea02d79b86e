/*
 * Swaps the application's main page, then walks the page it replaced. SetMainPage assigns the new
 * page directly when already on the UI thread, and otherwise hands the assignment to
 * ThreadManagerFactory.ExecuteOnMainThread. Afterwards DeepSuppressFinalize recurses into the
 * master and detail of a MasterDetailPage and into every page on a NavigationPage stack,
 * suppressing finalization of each page it reaches.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using WelvaDex.Core.Utils.Device;

namespace WelvaDex.App
{
    public static class ApplicationExtension
    {
        public static void SetMainPage(this Application app, Page newPage)
        {
            // Read before the swap so the page being replaced, not newPage, is the one walked
            // afterwards.
            var oldPage = app.MainPage;

            if (ThreadManagerFactory.Get().IsUIThread)
                app.MainPage = newPage;
            else
                ThreadManagerFactory.ExecuteOnMainThread(() => app.MainPage = newPage);

            if (oldPage != null)
                DeepSuppressFinalize(ref oldPage);
        }

        private static void DeepSuppressFinalize(ref Page p)
        {
            if (p is MasterDetailPage mdPage)
            {
                var detailPage = mdPage.Detail;
                var masterPage = mdPage.Master;
                DeepSuppressFinalize(ref detailPage);
                DeepSuppressFinalize(ref masterPage);
            }
            if (p is NavigationPage naPage)
            {
                var pages = naPage.Pages.ToList();
                for (int i = 0; i < pages.Count; i++)
                {
                    var page = pages[i];
                    DeepSuppressFinalize(ref page);
                }
            }
            GC.SuppressFinalize(p);
            p = null;
        }
    }
}
