/*
 * Distinguishes camera from gallery as the image source; camera is the zero default.
 */
using WelvaDex.App.Popups;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.Views;
using WelvaDex.Data.Models;
using Rg.Plugins.Popup.Services;

namespace WelvaDex.App.ViewModels.Popups
{
    public enum ImageKind
    {
        camera,
        gallery
    }
}
