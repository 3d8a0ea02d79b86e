using System;
using System.Collections.Generic;
using System.Linq;
using WelvaDex.Core.Utils.Auth;
using MonkeyCache;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace WelvaDex.Core.History
{
    /// <summary>
    /// Last group and topic the user visited, saved to MonkeyCache under one key with a 30-day
    /// expiry; only obtained through Get.
    /// </summary>
    public class LastRun
    {
        /// <summary>
        /// Cache Key used to store LastRun
        /// </summary>
        private const string LAST_RUN_KEY = "context";

        /// <summary>
        /// Cache Key used to store groups used stats
        /// </summary>
        private const string GROUP_USE_STATS = "statGroupAccess";

        /// <summary>
        /// Cache key used to store the current external provider used to login
        /// </summary>
        private const string CURRENT_EXTERNAL_PROVIDER = "latestExternalProvider";

        /// <summary>
        /// Node Group Id
        /// </summary>
        private long groupId;

        /// <summary>
        /// Topic Node id 
        /// </summary>
        private long topicId;

        /// <summary>
        /// Constructor
        /// </summary>
        private LastRun() { }

        /// <summary>
        /// Retrieve LastRun for current User
        /// </summary>
        /// <returns>LastRun</returns>
        public static LastRun Get()
        {
            // The XAML previewer gets a blank instance so design-time rendering never touches the
            // cache.
            if (Application.IsXAMLPreviewer)
            {
                return new LastRun();
            }

            // A missing or expired cache entry gives a fresh instance with both ids at zero.
            return Caching.Get<LastRun>(LAST_RUN_KEY) ?? new LastRun();
        }

        /// <summary>
        /// Node group Id
        /// </summary>
        public long GroupId
        {
            get
            {
                return this.groupId;
            }
            set
            {
                // Every assignment writes the whole object back to the cache, so a run of
                // assignments means one save each.
                groupId = value;
                this.Save();
            }
        }

        /// <summary>
        /// Topic Node Id
        /// </summary>
        public long TopicId
        {
            get
            {
                return this.topicId;
            }
            set
            {
                // Like GroupId, each set re-saves the whole object.
                topicId = value;
                this.Save();
            }
        }

        /// <summary>
        /// External Provider used by user to sign in
        /// </summary>
        public SignInProvider CurrentSignInProvider
        {
            get
            {
                // The provider is stored under its own key, so it has no 30-day expiry and Clear
                // leaves it in place; when it is absent this returns none.
                return Caching.Get<SignInProvider?>(CURRENT_EXTERNAL_PROVIDER) ?? SignInProvider.None;
            }

            private set
            {
                // Only set through SetCurrentUserSignInProvider and UnsetCurrentSignInProvider.
                Caching.Add(CURRENT_EXTERNAL_PROVIDER, value);
            }
        }

        /// <summary>
        /// Last email used by current user
        /// </summary>
        [JsonIgnore]
        public string LastEmail
        {
            get
            {
                // Read from Settings rather than the cached object, and JsonIgnore keeps it out of
                // the cache; null when nothing is stored.
                return Settings.CredentialsCache?.Email;
            }
        }

        /// <summary>
        /// Last password used by current user
        /// </summary>
        [JsonIgnore]
        public string LastPassword
        {
            get
            {
                return Settings.CredentialsCache?.Password;
            }
        }

        /// <summary>
        /// Each get reads the cache and returns a new list, so changes to it are lost until the
        /// list is assigned back.
        /// </summary>
        [JsonIgnore]
        public IList<AccessHistory> GroupHistory
        {
            get
            {
                return Caching.Get<IList<AccessHistory>>(GROUP_USE_STATS) ?? new List<AccessHistory>();
            }
            set
            {
                // Each assignment restarts the 30-day expiry of the stats.
                Caching.Add(GROUP_USE_STATS, value, TimeSpan.FromDays(30));
            }
        }

        /// <summary>
        /// Save the current last run into cache
        /// </summary>
        public void Save()
        {
            Caching.Add(LAST_RUN_KEY, this, TimeSpan.FromDays(30));
        }

        /// <summary>
        /// Persist current user credentials into shared settings
        /// </summary>
        public void PersistCurrentUserCredentials(string email, string password)
        {
            // Replaces any stored email and password as a pair.
            Settings.CredentialsCache = new StoredCredentials
            {
                Email = email,
                Password = password
            };
        }

        /// <summary>
        /// Prepare persistence of current user with external provider
        /// </summary>
        public void SetCurrentUserSignInProvider(SignInProvider signInProvider, string email)
        {
            this.CurrentSignInProvider = signInProvider;
            // External sign-in keeps only the email; the password is stored as null.
            this.PersistCurrentUserCredentials(email, null);
        }

        /// <summary>
        /// Reset External sign in provider into memory
        /// </summary>
        public void UnsetCurrentSignInProvider()
        {
            this.CurrentSignInProvider = SignInProvider.None;
        }

        internal void Clear()
        {
            // The provider key is left alone here; UnsetCurrentSignInProvider resets it.
            Caching.Empty(LAST_RUN_KEY, GROUP_USE_STATS);
            Settings.CredentialsCache = null;
        }

        public void InitGroupHistory(IEnumerable<long> ids)
        {
            // Entries with id zero or below are dropped, and the given ids are then appended
            // without a duplicate check, so an id already present ends up with two entries.
            var groupHistory = GroupHistory.Where(x => x.GroupId > 0).ToList();

            foreach (var groupId in ids)
            {
                groupHistory.Add(new AccessHistory(groupId));
            }

            GroupHistory = groupHistory;
        }

        public void IncrementAccessToGroup(long accessGroupId)
        {
            // Zero means no group, so nothing is counted.
            if (accessGroupId == 0) { return; }

            // Reads, changes and then writes the whole list back; two callers running at once can
            // lose one of the increments.
            var groupHistory = GroupHistory.Where(g => g.GroupId > 0).ToList();
            var historyEntry = groupHistory.FirstOrDefault(gh => gh.GroupId == accessGroupId);

            if (historyEntry == null)
            {
                // First visit: the new entry starts at zero and the Increment below raises it to
                // one.
                groupHistory.Add(historyEntry = new AccessHistory(accessGroupId));
            }

            historyEntry.Increment();

            GroupHistory = groupHistory;
        }

        public void IncrementAccessToTopic(long accessGroupId, long accessTopicId)
        {
            // Counts nothing unless both ids are non-zero; the visit is also not added to the
            // group's own count.
            if (accessGroupId == 0 || accessTopicId == 0) { return; }

            var groupHistory = GroupHistory.Where(g => g.GroupId > 0).ToList();
            var historyEntry = groupHistory.FirstOrDefault(gh => gh.GroupId == accessGroupId);

            if (historyEntry == null)
            {
                groupHistory.Add(historyEntry = new AccessHistory(accessGroupId));
            }

            historyEntry.IncrementTopic(accessTopicId);

            GroupHistory = groupHistory;
        }
    }
}
