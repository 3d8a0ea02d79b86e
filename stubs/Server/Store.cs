// Stand-in server state: every account, group, topic, message, picture and notification, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WelvaDex.Stubs.Server
{
    public class Account
    {
        public string Sub, Email, FirstName, LastName, Password, Provider, Culture, ConfirmToken, SpeechToken;
        public bool Confirmed;
        public DateTime Created;
        public string DisplayName => $"{FirstName} {LastName}".Trim();
    }

    public class Upper
    {
        public long Id;
        public string Email, Sub, AsteriskLogin, AsteriskSecret, PendingToken, AvatarUid;
        public DateTime Created;
    }

    public class Group
    {
        public long Id;
        public string Name, Description, PictureUid, AsteriskHost;
        public int Kind, State;
        public bool Deleted;
        public DateTime Created;
        public DateTime? Edited;
    }

    public class GroupUser
    {
        public long Id, GroupId, UpperId;
        public string FirstName, LastName, Summary, PictureUid;
        public int Role;
        public bool Deleted;
        public DateTime Created;
        public DateTime? Edited;
    }

    public class Topic
    {
        public long Id, GroupId;
        public string Name, Summary, PictureUid;
        public int State;
        public bool Locked, Deleted;
        public DateTime Created;
        public DateTime? Edited;
    }

    public class TopicMember
    {
        public long Id, TopicId, GroupUserId;
        public int Role;
        public bool Active;
        public DateTime Created;
    }

    public class TopicEvent
    {
        public long Id, TopicId, MemberId;
        public int Type;
        public string Data;
        public DateTime Date;
    }

    public class Message
    {
        public long Id, TopicId, MemberId;
        public string Content, AttachmentUid;
        public bool Deleted;
        public DateTime Date;
        public DateTime? Edited;
    }

    public class MediaItem
    {
        public long Id;
        public string Uid, FileName, ContentType;
        public byte[] Bytes;
        public DateTime Created;
    }

    public class Notification
    {
        public long Id, UpperId;
        public string Data, Text;
        public bool Read;
        public DateTime Date;
    }

    public class Device
    {
        public long Id, UpperId;
        public string RegistrationId, Handle, Platform, Manufacturer, Model, OS;
        public DateTime Created;
    }

    public class ChatRoom
    {
        public long Id, GroupId;
        public long[] GroupUserIds;
        public DateTime Created;
    }

    public class CapturePack
    {
        public long Id, UpperId;
        public int Count, Kind;
        public List<(long Id, DateTime Date)> Used = new List<(long, DateTime)>();
        public DateTime Validity, Created;
    }

    /// <summary>
    /// The whole state; callers hold <see cref="Gate"/> while they read or change it.
    /// </summary>
    public class Store
    {
        // Topic event kinds and notification kinds as the client reads them (ints).
        public const int EventJoin = 1, EventLeft = 2, EventRename = 3, EventCreate = 4, EventInvited = 7;
        public const int NotifyMessageInTopic = 1, NotifyInviteInTopic = 2;

        public readonly object Gate = new object();
        long lastId;

        public readonly List<Account> Accounts = new List<Account>();
        public readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();
        public readonly List<Upper> Uppers = new List<Upper>();
        public readonly List<Group> Groups = new List<Group>();
        public readonly List<GroupUser> GroupUsers = new List<GroupUser>();
        public readonly List<Topic> Topics = new List<Topic>();
        public readonly List<TopicMember> Members = new List<TopicMember>();
        public readonly List<TopicEvent> Events = new List<TopicEvent>();
        public readonly List<Message> Messages = new List<Message>();
        public readonly Dictionary<string, MediaItem> Media = new Dictionary<string, MediaItem>();
        public readonly List<Notification> Notifications = new List<Notification>();
        public readonly List<Device> Devices = new List<Device>();
        public readonly List<ChatRoom> ChatRooms = new List<ChatRoom>();
        public readonly List<CapturePack> CapturePacks = new List<CapturePack>();
        public readonly List<object> ForumPosts = new List<object>();

        public long NextId() => ++lastId;

        public static DateTime Now => DateTime.UtcNow;

        public static string NewKey() => Guid.NewGuid().ToString("N");

        public static string Md5(string text) =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text.Trim().ToLowerInvariant()))).ToLowerInvariant();

        // ---------------------------------------------------------------- accounts

        public Account AccountByEmail(string email) =>
            Accounts.FirstOrDefault(a => string.Equals(a.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        public Account AccountByToken(string token) =>
            token != null && Tokens.TryGetValue(token, out var sub) ? Accounts.FirstOrDefault(a => a.Sub == sub) : null;

        public Account CreateAccount(string email, string first, string last, string password, string provider, string culture)
        {
            var account = new Account
            {
                Sub = NewKey(), Email = email.Trim(), FirstName = first ?? "", LastName = last ?? "", Password = password,
                Provider = provider, Culture = string.IsNullOrWhiteSpace(culture) ? "en-GB" : culture,
                ConfirmToken = NewKey(), Confirmed = provider != null, Created = Now
            };
            Accounts.Add(account);
            return account;
        }

        public string IssueToken(Account account)
        {
            var token = NewKey() + NewKey();
            Tokens[token] = account.Sub;
            return token;
        }

        /// <summary>
        /// The API-side record of an account: made on first use, or an invited (pending) one made
        /// complete. Called by InitializeAccount and by every authenticated API call.
        /// </summary>
        public Upper EnsureUpper(Account account)
        {
            var upper = Uppers.FirstOrDefault(u => u.Sub == account.Sub) ?? UpperByEmail(account.Email);
            if (upper == null)
            {
                upper = new Upper { Id = NextId(), Email = account.Email, Created = Now };
                Uppers.Add(upper);
            }
            if (upper.Sub == null)
            {
                upper.Sub = account.Sub;
                upper.PendingToken = null;
                upper.AsteriskLogin = (6000 + upper.Id).ToString();
                upper.AsteriskSecret = NewKey().Substring(0, 16);
                foreach (var gu in GroupUsers.Where(g => g.UpperId == upper.Id))
                {
                    gu.FirstName = account.FirstName;
                    gu.LastName = account.LastName;
                }
                Program.Print($"[api] account {account.Email} is now a complete upper (#{upper.Id})");
            }
            return upper;
        }

        public Upper UpperByEmail(string email) =>
            Uppers.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// An invited e-mail: the existing upper, or one made from its account, or a pending one.
        /// </summary>
        public Upper UpperForInvite(string email)
        {
            var upper = UpperByEmail(email);
            if (upper != null) return upper;
            var account = AccountByEmail(email);
            if (account != null) return EnsureUpper(account);
            upper = new Upper { Id = NextId(), Email = email.Trim(), PendingToken = NewKey(), Created = Now };
            Uppers.Add(upper);
            Program.Print($"[api] {upper.Email} invited: pending until that account exists and is initialized");
            return upper;
        }

        // ---------------------------------------------------------------- lookups

        public Upper UpperOf(GroupUser gu) => Uppers.First(u => u.Id == gu.UpperId);
        public Group GroupById(long id) => Groups.FirstOrDefault(g => g.Id == id && !g.Deleted);
        public Topic TopicById(long id) => Topics.FirstOrDefault(t => t.Id == id && !t.Deleted);
        public GroupUser GroupUserById(long id) => GroupUsers.FirstOrDefault(g => g.Id == id);

        public GroupUser Membership(long groupId, Upper upper) =>
            GroupUsers.FirstOrDefault(g => g.GroupId == groupId && g.UpperId == upper.Id && !g.Deleted);

        public IEnumerable<TopicMember> ActiveMembers(Topic topic) =>
            Members.Where(m => m.TopicId == topic.Id && m.Active);

        public TopicMember MemberOf(Topic topic, Upper upper)
        {
            var gu = Membership(topic.GroupId, upper);
            return gu == null ? null : ActiveMembers(topic).FirstOrDefault(m => m.GroupUserId == gu.Id);
        }

        public bool CanSee(Topic topic, Upper upper) =>
            Membership(topic.GroupId, upper) != null && (!topic.Locked || MemberOf(topic, upper) != null);

        public IEnumerable<Topic> VisibleTopics(long groupId, Upper upper) =>
            Topics.Where(t => t.GroupId == groupId && !t.Deleted && CanSee(t, upper));

        public IEnumerable<Upper> UppersOf(Topic topic) =>
            ActiveMembers(topic).Select(m => UpperOf(GroupUserById(m.GroupUserId)));

        public GroupUser AddToGroup(Group group, Upper upper, string first, string last, int role)
        {
            var gu = GroupUsers.FirstOrDefault(g => g.GroupId == group.Id && g.UpperId == upper.Id);
            if (gu == null)
            {
                gu = new GroupUser { Id = NextId(), GroupId = group.Id, UpperId = upper.Id, FirstName = first, LastName = last, Role = role, Created = Now };
                GroupUsers.Add(gu);
            }
            gu.Deleted = false;
            return gu;
        }

        public TopicMember AddToTopic(Topic topic, GroupUser gu, int role)
        {
            var member = Members.FirstOrDefault(m => m.TopicId == topic.Id && m.GroupUserId == gu.Id);
            if (member == null)
            {
                member = new TopicMember { Id = NextId(), TopicId = topic.Id, GroupUserId = gu.Id, Created = Now };
                Members.Add(member);
            }
            member.Active = true;
            member.Role = Math.Max(member.Role, role);
            return member;
        }

        public void AddEvent(Topic topic, TopicMember member, int type, string data) =>
            Events.Add(new TopicEvent { Id = NextId(), TopicId = topic.Id, MemberId = member.Id, Type = type, Data = data, Date = Now });

        public void Notify(Upper upper, int kind, Topic topic, long messageId, string text)
        {
            var n = new Notification { Id = NextId(), UpperId = upper.Id, Text = text, Date = Now };
            var data = new Dictionary<string, object> { ["kind"] = kind, ["NotificationId"] = n.Id, ["TopicId"] = topic.Id, ["GroupId"] = topic.GroupId };
            if (messageId != 0) data["MessageId"] = messageId;
            n.Data = System.Text.Json.JsonSerializer.Serialize(data, Program.Json);
            Notifications.Add(n);
            Program.Print($"[api] notification #{n.Id} for {upper.Email}: {text}");
        }

        public MediaItem AddMedia(string fileName, string contentType, byte[] bytes)
        {
            var media = new MediaItem { Id = NextId(), Uid = NewKey(), FileName = fileName, ContentType = contentType, Bytes = bytes, Created = Now };
            Media[media.Uid] = media;
            return media;
        }

        // ---------------------------------------------------------------- JSON shapes the client reads

        public object MediaJson(string uid)
        {
            if (uid == null || !Media.TryGetValue(uid, out var m)) return null;
            return new
            {
                id = m.Id, creationDate = m.Created, uid = m.Uid, fileName = m.FileName, contentType = m.ContentType, deleted = false,
                URL = $"media/{m.Uid}", thumbnailURL = $"media/thumbnail/200/200/{m.Uid}"
            };
        }

        public object UpperJson(Upper u) => new
        {
            id = u.Id, creationDate = u.Created, email = u.Email, AsteriskUserNumber = u.AsteriskLogin, asteriskUserSecret = u.AsteriskSecret,
            state = u.Sub == null ? 1 : 2, token = u.Sub, deleted = false, pendingCreationToken = u.PendingToken
        };

        public object GroupUserJson(GroupUser g) => new
        {
            id = g.Id, creationDate = g.Created, editionDate = g.Edited, firstName = g.FirstName, lastName = g.LastName,
            picture = MediaJson(g.PictureUid), role = g.Role, upper = UpperJson(UpperOf(g)), summary = g.Summary, deleted = g.Deleted
        };

        public object MemberJson(TopicMember m) => m == null ? null : new
        {
            id = m.Id, creationDate = m.Created, role = m.Role, groupUser = GroupUserJson(GroupUserById(m.GroupUserId))
        };

        public Dictionary<string, object> TopicJson(Topic t, Upper viewer, bool withFirstOwner = false)
        {
            var members = ActiveMembers(t).ToList();
            var json = new Dictionary<string, object>
            {
                ["id"] = t.Id, ["creationDate"] = t.Created, ["editionDate"] = t.Edited, ["name"] = t.Name, ["groupId"] = t.GroupId,
                ["state"] = t.State, ["confCallNumber"] = (7000 + t.Id).ToString(), ["locked"] = t.Locked, ["summary"] = t.Summary,
                ["picture"] = MediaJson(t.PictureUid), ["isMember"] = MemberOf(t, viewer) != null,
                ["owners"] = members.Where(m => m.Role == 1).Select(MemberJson).ToList(),
                ["users"] = members.Where(m => m.Role != 1).Select(MemberJson).ToList(),
                ["uppers"] = members.Select(MemberJson).ToList()
            };
            if (withFirstOwner)
            {
                json["uppersCount"] = members.Count;
                var first = members.FirstOrDefault(m => m.Role == 1);
                json["firstOwner"] = first == null ? null : GroupUserJson(GroupUserById(first.GroupUserId));
            }
            return json;
        }

        public Dictionary<string, object> SimplifiedGroupJson(Group g) => new Dictionary<string, object>
        {
            ["id"] = g.Id, ["creationDate"] = g.Created, ["editionDate"] = g.Edited, ["name"] = g.Name, ["state"] = g.State,
            ["kind"] = g.Kind, ["asteriskServerIP"] = g.AsteriskHost, ["picture"] = MediaJson(g.PictureUid)
        };

        public Dictionary<string, object> GroupJson(Group g, Upper viewer)
        {
            var json = SimplifiedGroupJson(g);
            var users = GroupUsers.Where(u => u.GroupId == g.Id && !u.Deleted).ToList();
            var topics = VisibleTopics(g.Id, viewer).ToList();
            json["description"] = g.Description;
            json["uppers"] = users.Select(GroupUserJson).ToList();
            json["topics"] = topics.Select(t => TopicJson(t, viewer)).ToList();
            json["topicsCount"] = topics.Count;
            json["uppersCount"] = users.Count;
            return json;
        }

        public object MessageJson(Message m) => new
        {
            id = m.Id, creationDate = m.Date, editionDate = m.Edited, content = m.Content, deleted = m.Deleted,
            attachment = MediaJson(m.AttachmentUid), topicMemberAuthor = MemberJson(Members.First(x => x.Id == m.MemberId)), objectDate = m.Date
        };

        public object EventJson(TopicEvent e) => new
        {
            id = e.Id, creationDate = e.Date, topicId = e.TopicId, type = e.Type, additionalData = e.Data,
            topicMember = MemberJson(Members.First(x => x.Id == e.MemberId)), objectDate = e.Date
        };

        public object NotificationJson(Notification n) => new
        {
            id = n.Id, creationDate = n.Date, data = n.Data, read = n.Read, message = n.Text
        };

        public object CapturePackJson(CapturePack p) => new
        {
            id = p.Id, creationDate = p.Created, captures = p.Used.Select(c => new { id = c.Id, creationDate = c.Date }).ToList(),
            nbCaptures = p.Count, usedCaptures = p.Used.Count, validityDate = p.Validity, deleted = false
        };

        public object ChatRoomJson(ChatRoom room, Upper viewer) => new
        {
            id = room.Id, creationDate = room.Created, ConfCallNumber = (8000 + room.Id).ToString(), messages = new object[0],
            group = GroupJson(GroupById(room.GroupId), viewer),
            members = room.GroupUserIds.Select(id => new { id, creationDate = room.Created, role = 0, groupUser = GroupUserJson(GroupUserById(id)) }).ToList()
        };
    }
}
