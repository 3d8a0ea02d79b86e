/*
 * Supplies list items with a template that doesn't depend on the item, always returning one
 * configured template.
 */
using Xamarin.Forms;

namespace WelvaDex.App.Views.Menu.Notifications
{
    public class NotificationTemplateSelector : DataTemplateSelector
    {
        public DataTemplate GenericNotificationTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Returns null if GenericNotificationTemplate was never set.
            return GenericNotificationTemplate;
        }

    }
}
