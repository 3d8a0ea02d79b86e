/*
 * Turns topic events into timeline log entries with readable text. FromTopicEvent maps the event's
 * kind onto an ActionKind and copies the author, extra data and local time. Content then reads the
 * ActionDescriptionFormatAttribute attached to that ActionKind value. It picks the attribute's
 * own-user or other-user format and fills it with the author's name and, where needed, the extra
 * data.
 */
using WelvaDex.Core;
using WelvaDex.Core.Translate;
using WelvaDex.Core.Utils;
using WelvaDex.Data.Models;

namespace WelvaDex.App.ViewModels.Timeline
{
    public class LogViewModel : TimelineEntryViewModel
    {
        private ActionKind action;
        private string extraData;       

        public ActionKind Action
        {
            get { return this.action; }
            set { SetProperty(ref this.action, value); }
        }

        public string ExtraData
        {
            get { return this.extraData; }
            set { SetProperty(ref this.extraData, value); }
        }

        /// <summary>
        /// Recomputed on every read from Action, Author and the session user; nothing is cached.
        /// </summary>
        public string Content
        {
            get
            {
                var attribute = this.Action.GetAttribute<ActionDescriptionFormatAttribute>();

                // An ActionKind with no attribute, such as one that was never annotated, yields a
                // fixed fallback text.
                if (attribute == null)
                    return "Unkown topicEvent ...";

                // The author counts as the current user when their KeeperToken equals the session
                // user's Sub.
                var isCurrentUser = this.Author.KeeperToken == Core.Application.Current.Session.User.Sub;
                var toFormat = (isCurrentUser ? attribute.CurrentUserFormat : attribute.Format).InternationalizeString(Area.timeline);

                // Placeholders here are {0} for the name and {1} for ExtraData. A pending author
                // shows a translated label instead of a first name.
                if (attribute.HasExtraData && !isCurrentUser)
                    return string.Format(toFormat,
                        this.Author.IsPendingUpper ? "A_NEW_UPPER".InternationalizeString(Area.timeline) : this.Author.FirstName, this.ExtraData);

                // When the current user is the author, {0} receives null, so the own-user format
                // is expected not to need a name. Extra data is dropped here even when the
                // attribute requests it.
                return string.Format(toFormat, isCurrentUser ? null : this.Author.FirstName);
            }
        }
        
        public static LogViewModel FromTopicEvent(TopicEvent topicEvent)
        {
            var inst = new LogViewModel();
            inst.Author = UserViewModel.FromUserInfos(topicEvent.TopicMember);
            inst.ExtraData = topicEvent.AdditionalData;
            inst.Timestamp = topicEvent.CreationDate.ToLocalTime();

            // Event kinds without a case fall back to ActionKind.unknown.
            switch (topicEvent.Type)
            {
                case TopicEventKind.createTopic:
                    inst.Action = ActionKind.createTopic;
                    break;
                case TopicEventKind.topicNameUpdated:
                    inst.Action = ActionKind.renameTopic;
                    break;
                case TopicEventKind.userJoin:
                    inst.Action = ActionKind.joinTopic;
                    break;
                case TopicEventKind.userLeft:
                    inst.Action = ActionKind.leftTopic;
                    break;
                case TopicEventKind.userInvited:
                    inst.Action = ActionKind.userInvited;
                    break;
                default:
                    inst.Action = ActionKind.unknown;
                    break;
            }

            return inst;
        }

    }

    /// <summary>
    /// Applied to fields, which includes enum members, at most once each.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
    public class ActionDescriptionFormatAttribute : System.Attribute
    {
        public string CurrentUserFormat { get; private set; }

        public string Format { get; private set; }

        /// <summary>
        /// Stays false when the two-argument constructor is used.
        /// </summary>
        public bool HasExtraData { get; private set; }
        

        public ActionDescriptionFormatAttribute(string format, string currentUserFormat)
        {
            this.Format = format;
            this.CurrentUserFormat = currentUserFormat;
        }

        public ActionDescriptionFormatAttribute(string format, string currentUserFormat , bool hasExtraData) : this(format, currentUserFormat)
        {
            this.HasExtraData = hasExtraData;
        }
    }
}
