using WelvaDex.App.Services.Data;
using WelvaDex.App.ViewModels.Invitations;
using WelvaDex.App.Views.Groups;
using WelvaDex.Core;
using WelvaDex.Core.UI.Controls;
using WelvaDex.Core.UI.Controls.Fonts;
using WelvaDex.Data.Models.Controller;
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
            // Must run first: it builds the XAML tree, so named elements such as emailInvalid and
            // lst are null before it.
            InitializeComponent();
        }
    }
}
