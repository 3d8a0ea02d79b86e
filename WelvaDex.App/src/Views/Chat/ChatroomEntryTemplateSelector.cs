/*
 * Picks the list template for each chat item: group headers get the timestamp header template,
 * messages written by the signed-in session user (author KeeperToken equal to the user's Sub) get
 * the sent template, and all other messages get the received one.
 */
using WelvaDex.App.ViewModels.Timeline;
using WelvaDex.Core;
using Xamarin.Forms;

namespace WelvaDex.App.Views.Chat
{
    ///<summary>Template selector enabling to use a different view for sent messages, received messages or timestamp headers.</summary>
    public class ChatroomEntryTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ReceivedMessageTemplate { get; set; }
        public DataTemplate SendedMessageTemplate { get; set; }
        public DataTemplate TimestampHeaderTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The header check comes first because only non-header items are treated as messages
            // and compared by author.
            if (item is GroupHeaderViewModel)
            {
                return TimestampHeaderTemplate;
            }
            else if ((item as MessageViewModel).Author.KeeperToken == WelvaDex.Core.Application.Current.Session.User.Sub)
            {
                return SendedMessageTemplate;
            }

            // Reached for messages whose author token differs from the current user's Sub.
            return ReceivedMessageTemplate;
        }
    }
}
