using WelvaDex.App.Popups;
using WelvaDex.App.Router;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.Services.Results;
using WelvaDex.App.Views;
using WelvaDex.App.Views.Pages;
using WelvaDex.Core.UI.Components;
using WelvaDex.Core.UI.Popups;
using WelvaDex.Core.UI.Toasts;
using WelvaDex.Core.Utils.Tools;
using WelvaDex.Core.ViewModel;
using WelvaDex.Data.Models;
using Rg.Plugins.Popup.Services;

namespace WelvaDex.App.ViewModels.Popups
{
    /// <summary>
    /// Image source picked in the menu; the names are lowercase to match the other enums here.
    /// </summary>
    public enum ImageKind
    {
        camera,
        gallery
    }
}
