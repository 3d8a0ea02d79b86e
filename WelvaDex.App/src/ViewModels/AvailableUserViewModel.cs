/*
 * Extends the user view model with an availability status, starting as Offline, and a search
 * string, both stored through the inherited SetProperty. SetAvailability routes the status change
 * onto the main thread.
 */
using WelvaDex.Data.Models;
using WelvaDex.Core.Utils.Device;

namespace WelvaDex.App.ViewModels
{
    public class AvailableUserViewModel : UserViewModel
    {
        private UserAvailability availability = UserAvailability.Offline;
        private string search;

        public UserAvailability Availability
        {
            get => availability;
            set => SetProperty(ref availability, value);
        }

        public string Search
        {
            get => search;
            set => SetProperty(ref search, value);
        }

        public void SetAvailability(UserAvailability availability)
        {
            // The assignment runs through the Availability setter inside the main-thread callback,
            // so callers on other threads can still report a status change.
            ThreadManagerFactory.ExecuteOnMainThread(() => Availability = availability);
        }
    }
}
