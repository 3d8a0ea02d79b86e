/*
 * Turns a tap on a list row into running that row's tap command, then clears the selection so the
 * same row can fire again.
 */
using WelvaDex.App.ViewModels.Chat;
using WelvaDex.App.ViewModels.Menu;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Menu.SubViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsView : ViewModelBaseView<ContactsViewModel>
    {
        public ContactsView()
        {
            InitializeComponent();
             lst.ItemSelected += (sender, e) =>
            {
                // Clearing the selection below raises this event again with null, and this check
                // ends that second pass.
                if (e.SelectedItem == null) return;
                lst.SelectedItem = null;
                (e.SelectedItem as UserDiscussionViewModel).TapCommand.Execute(null);
            };
        }
    }
}
