
/*
 * Abstract base view model shared by the menu view models, adding nothing yet.
 */
namespace WelvaDex.App.ViewModels.Menu
{
    public abstract class BaseMenuViewModel : ViewModelBase
    {
        protected BaseMenuViewModel() : base()
        {

        }
    }
}
