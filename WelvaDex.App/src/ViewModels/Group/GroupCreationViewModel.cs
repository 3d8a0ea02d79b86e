using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using WelvaDex.App.Messaging.Timeline;
using WelvaDex.App.Popups.Group;
using WelvaDex.App.Services;
using WelvaDex.App.Views.Menu;
using WelvaDex.Core;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Insights;
using WelvaDex.Core.Translate;
using WelvaDex.Core.Utils;
using WelvaDex.Data.Models;
using Xamarin.Forms;
using static WelvaDex.App.Caching.Factory;
using GroupService = WelvaDex.App.Services.Factory;
using TopicService = WelvaDex.App.Services.Factory;
using static WelvaDex.Core.Utils.MessagingServiceFactory;

namespace WelvaDex.App.ViewModels.Group
{
    /// <summary>
    /// Group creation view model.
    /// </summary>
    public class GroupCreationViewModel : ViewModelBase
    {
        private GroupKind kind;
        private string sample;
        private string groupName;
        private string topicName;
        private string validButtonText = "NEXT".InternationalizeString();
        private string cancelButtonText = "CANCEL".InternationalizeString();
        private bool isValidButtonVisible;
        /// <summary>
        /// Matches the span Position 0 sets, since the constructor assignment of Position to 0 does
        /// not change the value and so may not run the callback.
        /// </summary>
        private int columnSpan = 2; // In fact, this is the position 0 behavior
        private int position;
        private bool creating;
        private bool groupNameError, topicNameError;


        /// <summary>
        /// Gets the current popup.
        /// </summary>
        /// <value>The current popup.</value>
        public GroupCreationPopup CurrentPopup => ParentElement as GroupCreationPopup;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupCreationViewModel"/> class.
        /// </summary>
        public GroupCreationViewModel()
        {
            Position = 0;
            IsValidButtonVisible = false;
        }
        /// <summary>
        /// Gets or sets the kind.
        /// </summary>
        /// <value>The kind.</value>
        public GroupKind Kind
        {
            get => kind;
            set => SetProperty(ref kind, value);
        }

        /// <summary>
        /// Gets the created group if any.
        /// </summary>
        /// <value>The created group.</value>
        public Data.Models.Group CreatedGroup { get; private set; }

        /// <summary>
        /// Gets the created topic if any.
        /// </summary>
        /// <value>The created topic.</value>
        public Data.Models.Topic CreatedTopic { get; private set; }

        /// <summary>
        /// Gets if the popup is cancelled.
        /// </summary>
        /// <value>True if cancelled.</value>
        public bool Cancelled { get; private set; }

        /// <summary>
        /// Gets or sets the sample.
        /// </summary>
        /// <value>The sample.</value>
        public string Sample
        {
            get => sample;
            set => SetProperty(ref sample, value);
        }

        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        /// <value>The name of the group.</value>
        public string GroupName
        {
            get => groupName;
            set => SetProperty(ref groupName, value);
        }

        /// <summary>
        /// Gets or sets the name of the topic.
        /// </summary>
        /// <value>The name of the topic.</value>
        public string TopicName
        {
            get => topicName;
            set => SetProperty(ref topicName, value);
        }

        /// <summary>
        /// Gets or sets a value whether the bottom valid button is visible.
        /// </summary>
        /// <value><c>true</c> if is valid button visible; otherwise, <c>false</c>.</value>
        public bool IsValidButtonVisible
        {
            get => isValidButtonVisible;
            set => SetProperty(ref isValidButtonVisible, value);
        }

        /// <summary>
        /// Gets or sets the text on the validation button.
        /// </summary>
        /// <value>The valid button text.</value>
        public string ValidButtonText
        {
            get => validButtonText;
            set => SetProperty(ref validButtonText, value);
        }


        /// <summary>
        /// Gets or sets the text on the cancel button.
        /// </summary>
        /// <value>The cancel button text.</value>
        public string CancelButtonText
        {
            get => cancelButtonText;
            set => SetProperty(ref cancelButtonText, value);
        }

        /// <summary>
        /// Gets or sets the column span (used in the UI on position == 0)
        /// </summary>
        /// <value>The column span.</value>
        public int ColumnSpan
        {
            get => columnSpan;
            set => SetProperty(ref columnSpan, value);
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        public int Position
        {
            get => position;
            set => SetProperty(ref position, value, () =>
            {
                // Steps run 0 for kind choice, 1 for the group name and 2 for the topic name;
                // every button text and layout value is derived from this number.
                IsValidButtonVisible = Position > 0;
                ColumnSpan = Position == 0 ? 2: 1;
                CancelButtonText = (Position == 0 ? "CANCEL" : "PREVIOUS").InternationalizeString();
                ValidButtonText = (Position == 2 ? "CREATE" : "NEXT").InternationalizeString();
            });
        }

        /// <summary>
        /// Gets or sets a value indicating this instance is creating.
        /// </summary>
        /// <value><c>true</c> if creating; otherwise, <c>false</c>.</value>
        public bool Creating
        {
            get => creating;
            set => SetProperty(ref creating, value);
        }

        /// <summary>
        /// Gets or sets the group name error.
        /// </summary>
        /// <value>The group name error.</value>
        public bool GroupNameError
        {
            get => groupNameError;
            set => SetProperty(ref groupNameError, value);
        }

        /// <summary>
        /// Gets or sets the topic name error.
        /// </summary>
        /// <value>The topic name error.</value>
        public bool TopicNameError
        {
            get => topicNameError;
            set => SetProperty(ref topicNameError, value);
        }

        private ICommand _familyKindCommand;

        /// <summary>
        /// Gets the family kind command.
        /// </summary>
        /// <value>The family kind command.</value>
        public ICommand FamilyKindCommand => ReturnCommand(ref _familyKindCommand, () => SetKindAction(GroupKind.family));

        private ICommand _businessKindCommand;

        /// <summary>
        /// Gets the business kind command.
        /// </summary>
        /// <value>The business kind command.</value>
        public ICommand BusinessKindCommand => ReturnCommand(ref _businessKindCommand, () => SetKindAction(GroupKind.business));

        private ICommand _associationKindCommand;

        /// <summary>
        /// Gets the association kind command.
        /// </summary>
        /// <value>The association kind command.</value>
        public ICommand AssociationKindCommand => ReturnCommand(ref _associationKindCommand, () => SetKindAction(GroupKind.association));


        private ICommand _cancelCommand;

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>The cancel command.</value>
        public ICommand CancelCommand => ReturnCommand(ref _cancelCommand, CancelAction);

        private ICommand _validCommand;

        /// <summary>
        /// Gets the valid command.
        /// </summary>
        /// <value>The valid command.</value>
        public ICommand ValidCommand => ReturnCommand(ref _validCommand, async () => await ValidAction());

        /// <summary>
        /// Sets the kind action.
        /// </summary>
        /// <param name="kindSetted">Kind setted.</param>
        private void SetKindAction(GroupKind kindSetted)
        {
            Kind = kindSetted;
            // Reads the field kind, already set through Kind above, to build a resource key such
            // as TOPIC_CREATION_SAMPLE_FAMILY.
            Sample = ("TOPIC_CREATION_SAMPLE_" + kind.ToString().ToUpper()).InternationalizeString(Area.groups);
            // Picking a kind always advances from step 0 to step 1, where the group name is
            // entered.
            Position++;
        }

        /// <summary>
        /// Cancels the action.
        /// </summary>
        private void CancelAction()
        {
            // At step 0 the cancel button closes the popup; at later steps it steps back one
            // position.
            if (Position == 0)
            {
                // We quit
                Cancelled = true;
                // Not awaited, so Cancelled is set before the popup has finished closing.
                CurrentNavigation.PopPopupOnMainThreadAsync();
                return;
            }
            Position--;
        }

        /// <summary>
        /// Valids the action.
        /// </summary>
        /// <returns>The action.</returns>
        private async Task ValidAction()
        {
            // The group name is checked at every step, so a blank name blocks step 2 as well.
            GroupNameError = string.IsNullOrWhiteSpace(GroupName);
            if (GroupNameError)
            {
                return;
            }

            // Go to the next step
            if (Position == 1)
            {
                // Step 1 only checks the group name; the topic name is checked on the next press.
                Position++;
                return;
            }

            TopicNameError = string.IsNullOrWhiteSpace(TopicName);
            if (TopicNameError)
            {
                return;
            }

            // Not cleared afterwards, since the popup is closed below whatever the outcome.
            Creating = true;
            await CreateGroup();
            // The popup is closed before the result is checked, so any error is shown outside it.
            await CurrentNavigation.PopPopupOnMainThreadAsync();
            if ((CreatedGroup != null) && (CreatedTopic != null))
            {
                // When the master-detail menu page is already shown, the timeline switches group
                // through a message; otherwise the session is switched directly and the menu page
                // is displayed.
                if (Xamarin.Forms.Application.Current.MainPage is LeftMenuMasterDetailPage)
                {
                    // Propagate a message for changing Group
                    Current.SendMessage<ChangeGroupAndTopicMessage>("timeline.changeGroupAndTopic",
                        new ChangeGroupAndTopicMessage
                        {
                            Group = CreatedGroup,
                            GroupId = CreatedGroup.Id,
                            Topic = CreatedTopic,
                            TopicId = CreatedTopic.Id,
                            OpenTopicDetailsAfter = true,
                            Context = ChangeGroupAndTopicMessage.GroupSelectionContext.switchFromSelector
                        });
                }
                else
                {
                    // Loads the user's entry in the new group, which SwitchToGroup needs along
                    // with the group and topic.
                    var user = await GroupService.Instantiate<Services.Interfaces.IGroupService>().GetCurrentGroupUser(CreatedGroup.Id);
                    Session.Current.SwitchToGroup(CreatedGroup, CreatedTopic, user);
                    LeftMenuMasterDetailPage.Display(true);
                }
            }
            else if ((CreatedTopic == null) && (CreatedGroup != null))
            {
                WelvaDex.Core.Application.Current.PropagateException(new Exception($"Unable to create a topic for group id {CreatedGroup.Id}"));
                ShowError("An error occurred during Topic creation. Our teams have been informed of the problem. If the problem persists, if this issue persists, please contact us at hello@support.example", TimeSpan.FromSeconds(7));
            }
            else
            {
                ShowError("An error occurred during Group creation. If this issue persists, please contact us at hello@support.example", TimeSpan.FromSeconds(7));
            }
        }

        /// <summary>
        /// Creates the group.
        /// </summary>
        /// <returns>The group.</returns>
        private async Task CreateGroup()
        {
            // The name is trimmed here; validation already rejected blank or whitespace-only
            // names.
            CreatedGroup = await GroupService.Instantiate<Services.Interfaces.IGroupService>().CreateGroup(GroupName.Trim(), Kind);
            if (CreatedGroup == null)
            {
                return;
            }

            CreatedTopic = await TopicService.Instantiate<Services.Interfaces.ITopicService>().CreateTopic(CreatedGroup.Id, TopicName.Trim(), false);
            // If topic creation fails, the new group stays and the cache is not cleared, so the
            // group list may not show it until a forced refresh.
            if (CreatedTopic == null)
            {
                return;
            }
            // Clears cached groups so the next list load goes to the server and includes the new
            // group.
            Instantiate<Caching.Interfaces.IGroupCacheService>().EmptyUserGroups();
            InsightsEvents(ApplicationInsightsEvents.groupCreationCategory, new Dictionary<string, string> { { "category", $"{kind.ToString()}" } });
            InsightsEvents(ApplicationInsightsEvents.topicCreation, new Dictionary<string, string> { { "groupId", $"{CreatedGroup.Id}" } });
        }
    }
}
