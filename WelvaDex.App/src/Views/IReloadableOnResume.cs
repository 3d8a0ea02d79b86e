/*
 * Marks a view that reloads when OnResume is called on it.
 */
namespace WelvaDex.App.Views
{
    public interface IReloadableOnResume
    {
        void OnResume();
    }
}
