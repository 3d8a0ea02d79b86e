using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelvaDex.App.Utils.Templates.Topic;
using WelvaDex.App.ViewModels.Topic;
using WelvaDex.Core.UI.Controls;

namespace WelvaDex.App.Views.Topic
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopicDetails : ViewModelBasePage<TopicDetailViewModel>
    {
    }
}
