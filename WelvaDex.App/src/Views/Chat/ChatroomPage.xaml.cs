/*
 * Shows a chat room as a Xamarin.Forms page backed by a ChatroomViewModel built from the given
 * GroupUser. It hides the navigation bar, keeps list rows from staying selected, reruns the base
 * page's AfterInitialize on resume, and exposes a command that sends a talkline open message.
 */
using System.ComponentModel;
using System.Windows.Input;
using WelvaDex.App.ViewModels.Chat;
using WelvaDex.Core.Utils;
using WelvaDex.Data.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Chat
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatroomPage : ViewModelBasePage<ChatroomViewModel>, IReloadableOnResume
    {
        /// <summary>
        /// Backing field for TalklineCommand, filled on first read.
        /// </summary>
        ICommand cmdTalkline = null;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Obsolete("Do not use ! Only for preview", false)]
        public ChatroomPage() : this(null) { }

        public ChatroomPage(GroupUser user) : base(new ChatroomViewModel(user))
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // Resets selection after a select or tap, so no row stays highlighted.
            lst.ItemSelected += (sender, e) => { lst.SelectedItem = null; };
            lst.ItemTapped += (sender, e) => { lst.SelectedItem = null; };
        }

        public void OnResume()
        {
            AfterInitialize();
        }

        /// <summary>
        /// The ??= pattern creates the command once, so later reads return the same instance.
        /// </summary>
        public ICommand TalklineCommand => cmdTalkline ?? (cmdTalkline = new Command(() =>
        {
            MessagingServiceFactory.Current.SendMessage("talkline.open");
        }));
    }
}
