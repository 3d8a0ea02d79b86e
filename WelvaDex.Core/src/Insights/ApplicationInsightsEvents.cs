/*
 * Identifiers for insight events, each tagged with a readable description. Values are grouped by
 * category in steps of 65536: audio events sit below 65536, group events start at 65536, topic
 * events at 131072, messaging at 196608 and profile at 262144. Dividing a value by 65536 gives its
 * category, so 196609 / 65536 = 3 is messaging.
 */
namespace WelvaDex.Core.Insights
{
    public enum ApplicationInsightsEvents
    {
        none = 0,

        [ApplicationInsightEventDescription("Activate audio on topic")]
        joinAudioTopic = 1,

        [ApplicationInsightEventDescription("Listen audio on topic")]
        listenAudioTopic = 2,

        /* Group events */

        [ApplicationInsightEventDescription("Change group")]
        switchToGroup = 65536,

        [ApplicationInsightEventDescription("Speed group switch")]
        speedSwitchToGroup = 65537,

        [ApplicationInsightEventDescription("Select group creation category")]
        groupCreationCategory = 65538,

        /* Topic events */

        [ApplicationInsightEventDescription("Topic creation")]
        topicCreation = 131072,

        [ApplicationInsightEventDescription("Invite upper in topic")]
        topicInviteUser = 131073,

        [ApplicationInsightEventDescription("Upper join a topic")]
        topicJoin = 131074,

        [ApplicationInsightEventDescription("Upper leave a topic")]
        topicLeave = 131075,

        /// <summary>
        /// 135168 is 131072 plus 4096, so the member-role events stay in the topic range but apart
        /// from the 131072–131075 block.
        /// </summary>
        [ApplicationInsightEventDescription("Topic member promote to admin")]
        topicMemberPromoteAdmin = 135168,

        [ApplicationInsightEventDescription("Topic member unpromote to member")]
        topicMemberUnpromoteAdmin = 135169,

        /* Messaging events */

        [ApplicationInsightEventDescription("Capture message in Topic")]
        captureMessage = 196608,

        [ApplicationInsightEventDescription("Post message in Topic")]
        postMessage = 196609,

        [ApplicationInsightEventDescription("Post attachment in Topic")]
        postAttachment = 196610,

        /* Profile management events */

        [ApplicationInsightEventDescription("Send feedback")]
        profileSendFeedback = 262144,
    }
}
