using WelvaDex.App.ViewModels.Invitations;
using WelvaDex.Core;
using WelvaDex.Core.UI.Controls;
using WelvaDex.Core.UI.Controls.Fonts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Invitation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopicInvitePage : ViewModelBasePage<TopicInviteViewModel>
    {
        /// <summary>
        /// Creates the page; the view model type comes from the generic argument
        /// TopicInviteViewModel, and the XAML binds to its commands and flags.
        /// </summary>
        public TopicInvitePage()
        {
            // Must run first: it builds the XAML tree, so named elements such as InvalidEmail and
            // lst are null before it.
            InitializeComponent();
        }

        /// <summary>
        /// Opens the page for the topic and role of the context; the view model keeps the context
        /// for the invitation it sends and the callback it runs afterwards.
        /// </summary>
        public TopicInvitePage(InvitationContext context) : this()
        {
            ViewModel.SetContext(context);
        }
    }
}
