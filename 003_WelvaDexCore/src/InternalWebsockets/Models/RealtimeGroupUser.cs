using System.Collections.Generic;

namespace WelvaDex.Core.InternalWebsockets.Models
{
    /// <summary>
    /// Equality is by Id alone, but the hash also mixes FirstName and LastName, so equal users with
    /// different names can hash apart and a null name throws.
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

        public bool Equals(RealtimeGroupUser x, RealtimeGroupUser y)
        {
            return x.Id == y.Id;
        }

        public int GetHashCode(RealtimeGroupUser obj)
        {
            return obj.Id.GetHashCode() ^ obj.FirstName.GetHashCode() ^ obj.LastName.GetHashCode();
        }
    }
}
