/*
 * Popup view model whose single command reports, through the topic service, that a member was
 * removed from the current session's topic, then closes the popup.
 */
using WelvaDex.App.Services;
using WelvaDex.Core;
using WelvaDex.Core.Extensions;
using WelvaDex.Data.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace WelvaDex.App.ViewModels.Popups
{
    public class UpperRemovedFromTopicViewModel : ViewModelBase
    {
        private ICommand redirectCommand;

        /// <summary>
        /// Gets the Redirect Command
        /// </summary>
        public ICommand RedirectCommand => ReturnCommand(ref redirectCommand, async () => { await RedirectActionAsync(); });

        private async Task RedirectActionAsync()
        {
            // The finally block closes the popup even when getting the service or the notification
            // call throws. That exception still propagates out of the command's action.
            try
            {
                var service = Services.Factory.TopicService;
                service.OnTopicMemberRemovedFromTopic(Session.Current.Group.Id, Session.Current.Topic.Id);
            }
            finally
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopPopupOnMainThreadAsync();
            }
        }
    }
}
