/*
 * Chooses the view for each menu carousel item by its exact runtime type: topic-list view models
 * get the topic list, notifications view models the notification view, and anything else the
 * contacts view.
 */
using Xamarin.Forms;
using WelvaDex.App.ViewModels.Menu;
using WelvaDex.App.Views.Menu.SubViews;

namespace WelvaDex.App.Views.Menu
{
    public class MenuCarouselTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _teamsTemplate;
        private readonly DataTemplate _notifTemplate;
        private readonly DataTemplate _addressBookTemplate;

        public MenuCarouselTemplateSelector()
        {
            // Built once and reused for every item.
            _teamsTemplate = new DataTemplate(typeof(TopicListView));
            _notifTemplate = new DataTemplate(typeof(NotificationView));
            _addressBookTemplate = new DataTemplate(typeof(ContactsView));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Exact type comparison, so subclasses fall through to the contacts template.
            if (item.GetType() == typeof(TopicListViewModel))
                return _teamsTemplate;

            if (item.GetType() == typeof(NotificationsViewModel))
                return _notifTemplate;

            return _addressBookTemplate;
        }
    }
}
