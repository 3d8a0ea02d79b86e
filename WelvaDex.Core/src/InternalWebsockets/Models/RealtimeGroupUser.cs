/*
 * Carries one user's realtime group and topic ids, microphone and speaker flags, state and names,
 * and also serves as a comparer for instances of its own type.
 */
using System.Collections.Generic;

namespace WelvaDex.Core.InternalWebsockets.Models
{
    /// <summary>
    /// Equality and the hash are both by Id alone.
    /// </summary>
    public class RealtimeGroupUser : IEqualityComparer<RealtimeGroupUser>
    {

	    public long Id { get; set; }

        public long CurrentTopicId { get; set; }
        
        public long CurrentGroupId { get; set; }

        public bool MicrophoneIsActive { get; set; }
        
        public bool SpeakerIsActive { get; set; }
        
        public UserStateKind State { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        /// <summary>
        /// A null x or y throws, and differing topic, group, flags or names are ignored, so two
        /// records of one user compare equal.
        /// </summary>
        public bool Equals(RealtimeGroupUser x, RealtimeGroupUser y)
        {
            return x.Id == y.Id;
        }

        public int GetHashCode(RealtimeGroupUser obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
