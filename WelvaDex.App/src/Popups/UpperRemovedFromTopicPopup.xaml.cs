/*
 * XAML-compiled popup; its base class supplies a newly created UpperRemovedFromTopicViewModel as
 * binding context and starts its initialization on first appearance.
 */
using System.Runtime.CompilerServices;
using WelvaDex.App.ViewModels.Popups;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpperRemovedFromTopicPopup : ViewModelBasePopup<UpperRemovedFromTopicViewModel>
    {
        public UpperRemovedFromTopicPopup() => InitializeComponent();
    }
}
