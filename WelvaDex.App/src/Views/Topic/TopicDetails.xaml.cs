/*
 * Code-behind for a topic details page that builds its view model from a topic id and invitation
 * flag and passes it to the generic view-model page base.
 */
using System;
using System.ComponentModel;
using WelvaDex.App.ViewModels.Topic;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Topic
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopicDetails : ViewModelBasePage<TopicDetailViewModel>
    {
        /// <summary>
        /// Chains to topic id 0 with no direct invitation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Do not use ! Only for preview", false)]
        public TopicDetails() : this(0, false){}

        public TopicDetails(long topicId, bool directInvitation) : base(new TopicDetailViewModel(topicId, directInvitation))
        {
            // Runs only after the base constructor has received the view model.
            InitializeComponent();
        }
    }
}
