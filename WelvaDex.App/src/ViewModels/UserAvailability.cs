/*
 * Ranks user availability with explicit values, from None at zero through Offline, Absent and Busy
 * to Available at four.
 */
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Core.Utils.Auth;
using WelvaDex.Data.Models;
using WelvaDex.Data.Models.Auth;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace WelvaDex.App.ViewModels
{
    public enum UserAvailability
    {
        None = 0,
        Offline = 1,
        Absent = 2,
        Busy = 3,
        Available = 4

    }
}
