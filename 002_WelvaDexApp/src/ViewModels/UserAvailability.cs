using WelvaDex.App.Entities;
using WelvaDex.App.Router;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.Services.Results;
using WelvaDex.App.Views.Popups;
using WelvaDex.Core.UI.Popups;
using WelvaDex.Core.UI.Toasts;
using WelvaDex.Core.Utils.Auth;
using WelvaDex.Core.Utils.Extensions;
using WelvaDex.Core.Utils.Tools;
using WelvaDex.Core.ViewModel;
using WelvaDex.Data.Models;
using WelvaDex.Data.Models.Auth;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using T = WelvaDex.Core.Translate.Translate;

namespace WelvaDex.App.ViewModels
{
    /// <summary>
    /// Values are set explicitly, so they keep their numbers if the members are reordered; None is
    /// 0, the default.
    /// </summary>
    public enum UserAvailability
    {
        None = 0,
        Offline = 1,
        Absent = 2,
        Busy = 3,
        Available = 4

    }
}
