
/*
 * Empty popup view model with no members of its own.
 */
namespace WelvaDex.App.ViewModels.Popups
{
    public class ProfilUserViewModel : ViewModelBase
    {
      
    }
}
