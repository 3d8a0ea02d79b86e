/*
 * Shows the timeline view model on a page with no navigation bar. The constructors set whether
 * topic details open on startup, and resuming refreshes notifications in the background and sends
 * a timeline reload message.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using WelvaDex.App.ViewModels;
using WelvaDex.App.ViewModels.Timeline;
using WelvaDex.Core.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimelinePage : ViewModelBasePage<TimelineViewModel>, IReloadableOnResume
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Do not use ! Only for preview", false)]
        public TimelinePage() : this(new TimelineViewModel()) { }

        public TimelinePage(TimelineViewModel timeline) : this(timeline, false)
        {

        }

        public TimelinePage(TimelineViewModel timeline, bool openDetailsOnStartup) : base(timeline)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // The flag is set on the view model before InitializeComponent builds the XAML.
            timeline.OpenTopicDetailsOnStartup = openDetailsOnStartup;
            InitializeComponent();
        }

        public void OnResume()
        {
            // The refresh is started without awaiting, so OnResume returns at once and the reload
            // message below does not wait for it.
            Task.Run(async () => { await ViewModel.RefreshNotificationsAsync(); });
            MessagingServiceFactory.Current.SendMessage("timeline.reload");
        }
    }
}
