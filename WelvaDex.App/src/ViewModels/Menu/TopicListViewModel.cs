/*
 * Shows the current group's topics, read from a per-group cache or fetched from the topic service,
 * converted to TopicViewModel items and sorted. The full sorted list is kept in saveTopics, so the
 * search text filters it and clearing the search restores it. Toggling ShowAllTopics triggers a
 * forced refresh. An empty member list makes GetRemoteData switch to all topics by itself.
 * Creating a topic through the popup posts a topic change, sets the session topic and sends the
 * reload message that this class subscribes to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WelvaDex.App.Caching.Interfaces;
using WelvaDex.App.Caching.Objects;
using WelvaDex.App.Messaging.Group;
using WelvaDex.App.Messaging.Timeline;
using WelvaDex.App.Popups.System;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.ViewModels.Topic;
using WelvaDex.App.Views.Group;
using WelvaDex.Data.Models;
using WelvaDex.Core.Extensions;
using Xamarin.Forms;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Translate;

namespace WelvaDex.App.ViewModels.Menu
{
    public class TopicListViewModel : BaseMenuViewModel
    {
        #region Attributes and Properties

        string search;
        public string Search
        {
            get
            {
                return this.search;
            }
            set
            {
                // The callback always filters the saved full list, never the one currently shown,
                // so both narrowing and widening the search start from all loaded topics. Matching
                // lowercases both sides and looks for a substring, so a search of "NEW" keeps a
                // topic titled "Renewals".
                SetProperty(ref search, value, () =>
                {
                    if (string.IsNullOrWhiteSpace(search))
                    {
                        CanClearSearch = false;
                        Topics = saveTopics;
                    }
                    else
                    {
                        CanClearSearch = true;
                        Topics = saveTopics.Where(x => x.Title.ToLower().Contains(value.ToLower())).ToObservableCollection();
                    }
                });
            }
        }

        bool canClearSearch;
        public bool CanClearSearch
        {
            get
            {
                return canClearSearch;
            }
            set
            {
                SetProperty(ref canClearSearch, value);
            }
        }

        bool showAllTopic;
        public bool ShowAllTopics
        {
            get
            {
                return this.showAllTopic;
            }
            set
            {
                // Each change passes through the setter callback, which runs RefreshCommand so the
                // list is fetched again with the new scope.
                SetProperty(ref showAllTopic, value, () => RefreshCommand.Execute(null));
            }
        }

        /// <summary>
        /// Unfiltered snapshot of the sorted list. The Topics setter captures it only while it is
        /// null, which DisplayContent arranges before each load, so later filtered assignments do
        /// not overwrite it.
        /// </summary>
        ObservableCollection<TopicViewModel> saveTopics;
        ObservableCollection<TopicViewModel> topics;
        public ObservableCollection<TopicViewModel> Topics
        {
            get
            {
                return this.topics;
            }
            set
            {
                SetProperty(ref topics, value, () => { if (this.saveTopics == null) this.saveTopics = value; });
            }
        }

        bool isRefreshing;
        public bool IsRefreshing
        {
            get
            {
                return this.isRefreshing;
            }
            set
            {
                SetProperty(ref isRefreshing, value);
            }
        }
        #endregion

        #region Commands
        ICommand cleanSearchCommand;
        public ICommand CleanSearchCommand => ReturnCommand(ref cleanSearchCommand, () => Search = string.Empty);

        ICommand addTopicCommand;
        public ICommand AddTopicCommand => ReturnCommand(ref addTopicCommand, async () => await AddTopicActionAsync());

        ICommand refreshCommand;
        public ICommand RefreshCommand => ReturnCommand(ref refreshCommand, async () => await refreshAction(), () => !this.IsRefreshing);

        ICommand toggleAllTopicsCommand;
        public ICommand ToggleAllTopicsCommand => ReturnCommand(ref toggleAllTopicsCommand, () => ShowAllTopics = !ShowAllTopics, () => !this.IsRefreshing);

        #endregion
        /// <summary>
        /// OnCreateNewTopicAction sends the reload message after creating a topic. The finalizer
        /// removes the subscription by name.
        /// </summary>
        public TopicListViewModel()
        {
            // Listen to topics reload request message
            MessagingServiceFactory.Current.Subscribe("leftMenu.reloadTopics", async (IMessagingService svc) =>  await refreshAction());
        }

        ~TopicListViewModel()
        {
            MessagingServiceFactory.Current.Unsubscribe("leftMenu.reloadTopics");
        }

        public override async Task InitViewModel()
        {
            await DisplayContent(force: false);
        }

        private async Task refreshAction()
        {
            this.IsRefreshing = true;

            try
            {
                await DisplayContent(force: true);
            }
            finally
            {
                this.IsRefreshing = false;
            }
        }

        private async Task AddTopicActionAsync()
        {
            // Create and show popup to create a topic
            PromptPopup promptPopup = new PromptPopup("TOPIC_CREATION_TITLE_POPUP".InternationalizeString(Area.topic),
                                                      "TOPIC_CREATION_QUESTION".InternationalizeString(Area.topic),
                                                      "TOPIC_CREATION_BUTTON_POPUP".InternationalizeString(Area.topic),
                                                      async (string topicName) =>
                                                      {
                                                          // Call to API
                                                          await OnCreateNewTopicAction(topicName);
                                                      });
            // Topic names entered in the prompt are limited to 50 characters.
            promptPopup.SetMaxLength(50);

            await CurrentNavigation.PushPopupOnMainThreadAsync(promptPopup);
            // The menu is hidden once the popup is pushed. The topic is created later, when the
            // popup calls back with the entered name.
            MessagingServiceFactory.Current.SendMessage("leftMenu.hide");
        }

        private async Task OnCreateNewTopicAction(string topicName)
        {
            await ShowBusy();

            // Creates the topic in the session's group. The change-topic message goes out before
            // the session topic is set, and the forced reload comes last.
            try
            {
                // Call creation topic service
                Data.Models.Topic topic = await Services.Factory.Instantiate<ITopicService>().CreateTopic(Core.Application.Current.Session.Group.Id,
                                                                                               topicName, false);

                // Send message to main view model to refresh view
                MessagingServiceFactory.Current.SendMessage("timeline.changeTopic",
                                        new ChangeTopicMessageArguments()
                                        {
                                            TargetTopicId = topic.Id,
                                            OpenDetailsAfter = true,
                                        });
                // Set new topic to current session
                Core.Session.Current.SetTopic(topic);

                // Reload list
                MessagingServiceFactory.Current.SendMessage("leftMenu.reloadTopics");
            }
            finally
            {
                // The busy indicator is hidden even when creation throws.
                await HideBusy();
            }
        }

        /// <summary>
        /// Clearing saveTopics lets the Topics setter capture the new full list, and resetting
        /// Search afterwards removes any filter. Items sort by membership first, then news, then
        /// higher access count, then the latest access date, then title ascending. For example, two
        /// member topics with news and access counts 5 and 3 list the 5 first.
        /// </summary>
        private async Task DisplayContent(bool force)
        {
            // Get give list
            IEnumerable<Data.Models.Topic> data = await GetRemoteData(Core.Application.Current.Session?.Group?.Id ?? 0, this.ShowAllTopics, force);

            // Clear filter attribute
            this.saveTopics = null;

            // Convert to VM and to local list
            this.Topics = Render(data)
                            .OrderByDescending(x => x.IsMemberOf)
                            .ThenByDescending(x => x.HasNews)
                            .ThenByDescending(x => x.accessCount)
                            .ThenByDescending(x => x.lastAccessDate)
                            .ThenBy(x => x.Title)
                            .ToObservableCollection();

            // Reset Search
            Search = null;

            // If no topic is tagged as MemberOf, open the group selector
            if (!this.Topics.Any(b => b.IsMemberOf))
            {
                // An empty result also leads here, including the no-group case where GetRemoteData
                // returns null, because no item can then be a member.
                Xamarin.Forms.Application.Current.SetMainPage(new GroupSelectorPage(new OpenGroupSelectorOptions()
                {
                    OpenTopicDetailsAfterChangeGroup = false,
                }));
            }
        }

        private async Task<IEnumerable<Data.Models.Topic>> GetRemoteData(long groupId, bool showAll, bool force)
        {
            // Group id 0 means no group is selected. Null is returned, and Render turns it into an
            // empty sequence.
            if (groupId == 0) return null;
            ITopicCacheService cacheService = Caching.Factory.Instantiate<ITopicCacheService>();

            // Get Data
            TopicListCacheObject data = null;
            if (!force)
            {
                // Cached lists are keyed by group and by the show-all flag, so the member list and
                // the full list are cached apart.
                data = cacheService.GetTopics(groupId, showAll);
            }

            if (data == null || force)
            {
                ITopicService svc = Services.Factory.Instantiate<ITopicService>();

                data = new TopicListCacheObject()
                {
                    ShowAll = showAll,
                };
                if (showAll)
                {
                    data.Topics = await svc.GetAllGroupTopics(groupId);
                }
                else
                {
                    data.Topics = await svc.GetGroupTopics(groupId);

                    // Check if no topic is taged as MemeberOf, if no, activeate the ShowAllTopics option and reload list
                    if (data.Topics == null || !data.Topics.Any())
                    {
                        // This assignment runs the setter callback, which executes RefreshCommand.
                        // data.ShowAll is set as well, so the fallback list is cached under the
                        // show-all key rather than the member key.
                        this.ShowAllTopics = true;
                        data.ShowAll = true;
                        data.Topics = await svc.GetAllGroupTopics(groupId);
                    }
                }

                // Update cache
                cacheService.SaveTopics(groupId, data.ShowAll, data.Topics);
            }
            return data.Topics;
        }

        private IEnumerable<TopicViewModel> Render(IEnumerable<Data.Models.Topic> values)
        {
            // Conversion is lazy, and a null input yields an empty sequence.
            if (values == null) yield break;
            foreach (var item in values)
            {
                yield return TopicViewModel.FromResponse(item);
            }
        }
    }
}
