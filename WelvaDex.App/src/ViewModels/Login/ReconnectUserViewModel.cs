/*
 * Restores a signed-in session when the app starts again and sends the user to the right screen.
 * ReconnectUser checks connectivity, then reconnects either through the user service or with a
 * token from the external provider chosen in the constructor. ManageResult sends failures to the
 * sign-in page and successes to GotoTimeline. That method picks a group and topic from the last
 * run, or from FromNotificationData when it is set. It then checks them against the fetched group
 * and either switches the session and shows the menu page or falls back to the group selector.
 */
using WelvaDex.App.Messaging.Group;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.Views.Group;
using WelvaDex.App.Views.Login;
using WelvaDex.App.Views.Menu;
using WelvaDex.Core;
using WelvaDex.Core.Push;
using WelvaDex.Core.UI.Theme;
using WelvaDex.Core.Utils.Auth;
using WelvaDex.Core.Utils.Notifications.Data;
using WelvaDex.Data.Models;
using Plugin.Connectivity;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelvaDex.App.ViewModels.Login
{
    public class ReconnectUserViewModel : ViewModelBase
    {
        private string displayName = " ";
        private bool isConnectionError;
        private bool isFromFirstConnection;
        private TalsaVexData fromNotificationData;
        private SignInProvider fromExternalProvider;

        private ITopicService topicService;


        /// <summary>
        /// The provider is read once here; None makes ReconnectUser take the user-service path
        /// instead of the token path.
        /// </summary>
        public ReconnectUserViewModel()
        {
            var manager = new SignInManager();
            this.ExternalProvider = manager.ConnectedWithExternalProvider();
        }

        // Properties
        public string UserDisplayName
        {
            get => this.displayName;
            set => SetProperty(ref this.displayName, value);
        }
        public bool IsConnectionError
        {
            get => this.isConnectionError;
            set => SetProperty(ref this.isConnectionError, value);
        }
        public bool IsFromFirstConnection
        {
            get => this.isFromFirstConnection;
            set => SetProperty(ref this.isFromFirstConnection, value);
        }

        public ITopicService TopicService => Factory.ReturnInstance(ref topicService);
        public TalsaVexData FromNotificationData
        {
            get => this.fromNotificationData;
            set => SetProperty(ref this.fromNotificationData, value);
        }
        public SignInProvider ExternalProvider
        {
            get => this.fromExternalProvider;
            set => SetProperty(ref this.fromExternalProvider, value);
        }

        // Methods
        public async Task ReconnectUser()
        {
            // When offline, only IsConnectionError is set and no navigation happens; if the
            // connectivity plugin is unsupported the check is skipped and a reconnect is attempted
            // anyway.
            if (CrossConnectivity.IsSupported && CrossConnectivity.Current.IsConnected == false)
            {
                this.IsConnectionError = true;
                return;
            }

            var ret = false;
            if (ExternalProvider == SignInProvider.None)
            {
                ret = await Factory.Instantiate<IUserService>().TryReconnectUserAsync();
                await ManageResult(ret);
            }
            else
            {
                string token = string.Empty;
                var manager = new SignInManager();
                // Any exception from token retrieval leaves the token empty, so it is handled like
                // a blank token: ret stays false and the sign-in page is shown.
                try
                {
                    token = await manager.RetreiveAuthTokenAsync(ExternalProvider, Core.Application.Current.LastRun.LastEmail);
                }
                catch { }
                ret = !string.IsNullOrWhiteSpace(token);
                if (ret)
                    ret = await Factory.UserService.TryReconnectUserFromExternalProvider(token, ExternalProvider);

                await ManageResult(ret);
            }
        }

        private async Task ManageResult(bool result)
        {
            if (result)
            {
                // The display name is set before navigating so it is already filled when the next
                // page appears.
                this.UserDisplayName = $"{Core.Application.Current.Session.User.Firstname} {Core.Application.Current.Session.User.Lastname}";
                await GotoTimeline();
            }
            else
            {
                // Replaces the whole navigation stack with a new one rooted at the sign-in page.
                Xamarin.Forms.Application.Current.SetMainPage(new NavigationPage(new SignIn())
                {
                    BarTextColor = Colors.BarTextColor
                });
            }
        }

        private void OpenGroupSelector()
        {
            Xamarin.Forms.Application.Current.SetMainPage(new GroupSelectorPage(new OpenGroupSelectorOptions()));
        }

        private async Task GotoTimeline()
        {
            await WelvaDex.Core.Push.Notification.CurrentManager.RegisterAsync();

            var groupId = Core.Application.Current.LastRun.GroupId;
            var topicId = Core.Application.Current.LastRun.TopicId;

            // Notification data overrides the last-run ids; the notification and its whole topic
            // are marked read, then the cached notifications are cleared.
            if (this.FromNotificationData != null)
            {
                groupId = this.FromNotificationData.GroupId;
                topicId = this.FromNotificationData.TopicId;
                await Services.Factory.NotificationService.SetNotificationReadAsync(this.FromNotificationData.NotificationId);
                await Services.Factory.NotificationService.SetAllReadForTopic(this.FromNotificationData.TopicId);
                WelvaDex.App.Caching.Factory.NotificationService.Clear();

            }

            // A group id of 0 means no group, so the stored topic is reset too.
            if (groupId == 0)
            {
                Core.Application.Current.LastRun.TopicId = 0;
                OpenGroupSelector();
            }
            else
            {
                Data.Models.Group group = null;
                IGroupService svc = Factory.Instantiate<IGroupService>();
                try
                {
                    group = await svc.GetGroup(groupId);
                    // Only one branch runs. For example, group 5 with topic 12 missing from its
                    // topics sets topicId to 0 and stops, so the group selector opens rather than
                    // a default topic. With topicId 0, the first non-sleeping topic the user
                    // belongs to is used, or 0 if there is none.
                    if (group == null)
                        groupId = 0;
                    else if (topicId != 0 && !group.Topics.Any(t => t.Id == topicId))
                        topicId = 0;
                    else if (topicId == 0)
                        topicId = group.Topics.FirstOrDefault(
                            t => t.IsMemberOf && t.State != TopicState.sleeping)?.Id ?? 0;
                }
                catch (Exception)
                {
                    // A failed group lookup is handled like a missing group.
                    groupId = 0;
                }

                // If any of group id, group or topic is missing, the session's group and topic are
                // reset before the selector opens.
                if (groupId == 0 || group == null || topicId == 0)
                {
                    Core.Session.Current.ResetGroupAndTopic();
                    this.OpenGroupSelector();
                }
                else
                {
                    // The topic and the current group user are fetched here, before the session
                    // switches, and the menu page is shown only after the switch.
                    Session.Current.SwitchToGroup(
                        group: group,
                        topic: (await Factory.Instantiate<ITopicService>().GetTopic(topicId)),
                        groupUser: await svc.GetCurrentGroupUser(groupId)
                    );
                    LeftMenuMasterDetailPage.Display();
                }
            }
        }
    }
}
