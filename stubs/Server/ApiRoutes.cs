// Stand-in for the WelvaDex REST API under /api/: groups, topics, timeline, messages, media, notifications, devices, chat rooms and capture packs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using SkiaSharp;
using static WelvaDex.Stubs.Server.Program;

namespace WelvaDex.Stubs.Server
{
    /// <summary>
    /// One authenticated API request: the caller, its form fields and files, and the route values.
    /// </summary>
    public class Call
    {
        public HttpContext Ctx;
        public Account Account;
        public Upper Me;
        public Dictionary<string, string> Form;
        public List<Upload> Files;

        public long Id(string name = "id") => long.Parse((string)Ctx.Request.RouteValues[name]);
        public string Route(string name) => (string)Ctx.Request.RouteValues[name];
        public string Field(string name) => Form.TryGetValue(name, out var v) ? v : null;
    }

    public static class ApiRoutes
    {
        // Error codes the client maps (1 capture pack, 2 message, 3 group, 6 group user); 4 and 5 are this server's.
        const int CapturePackNotFound = 1, MessageNotFound = 2, GroupNotFound = 3, TopicNotFound = 4, NotAllowed = 5, UserNotFound = 6, BadRequest = 7;

        static readonly (string, int)[] GroupKinds = { ("none", 0), ("family", 1), ("business", 2), ("association", 3) };
        static readonly (string, int)[] Roles = { ("none", 0), ("member", 0), ("user", 0), ("owner", 1), ("keeper", 1) };
        static readonly (string, int)[] States = { ("none", 0), ("sleeping", 1), ("stopped", 2) };
        static readonly (string, int)[] PackKinds = { ("none", 0), ("monthly", 1), ("booster", 2) };

        static readonly Dictionary<string, (byte[] Bytes, string Type)> thumbnails = new Dictionary<string, (byte[], string)>();

        public static void Map(WebApplication app, Store store, Realtime realtime)
        {
            // An open route also takes a call without a valid bearer token (Account and Me null).
            void On(string method, string pattern, Func<Call, IResult> handler, bool open = false) =>
                app.MapMethods("/api/" + pattern, new[] { method }, (RequestDelegate)(async ctx =>
                {
                    var (fields, files) = await ReadForm(ctx.Request);
                    IResult result;
                    lock (store.Gate)
                    {
                        var account = store.AccountByToken(Bearer(ctx.Request));
                        result = account == null && !open
                            ? Results.Text("Invalid or missing bearer token", "text/plain", null, 401)
                            : handler(new Call { Ctx = ctx, Account = account, Me = account == null ? null : store.EnsureUpper(account), Form = fields, Files = files });
                    }
                    await result.ExecuteAsync(ctx);
                    await realtime.Flush();
                }));

            IResult WithGroup(Call c, long groupId, Func<Group, GroupUser, IResult> then)
            {
                var group = store.GroupById(groupId);
                if (group == null) return Fail(GroupNotFound, "Group not found");
                var me = store.Membership(group.Id, c.Me);
                return me == null ? Fail(UserNotFound, "You are not a member of this group") : then(group, me);
            }

            IResult WithTopic(Call c, long topicId, Func<Topic, GroupUser, TopicMember, IResult> then)
            {
                var topic = store.TopicById(topicId);
                if (topic == null) return Fail(TopicNotFound, "Topic not found");
                var me = store.Membership(topic.GroupId, c.Me);
                if (me == null) return Fail(UserNotFound, "You are not a member of this group");
                if (!store.CanSee(topic, c.Me)) return Fail(TopicNotFound, "Topic not found");
                return then(topic, me, store.MemberOf(topic, c.Me));
            }

            IResult AsTopicOwner(Call c, long topicId, Func<Topic, GroupUser, TopicMember, IResult> then) =>
                WithTopic(c, topicId, (topic, gu, member) => member?.Role == 1 ? then(topic, gu, member) : Fail(NotAllowed, "Only a topic owner may do this"));

            string Upload(Call c, string part)
            {
                var file = c.Files.FirstOrDefault(f => string.Equals(f.Name, part, StringComparison.OrdinalIgnoreCase)) ?? c.Files.FirstOrDefault();
                if (file == null) return null;
                var media = store.AddMedia(file.FileName, string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType, file.Bytes);
                Print($"[api] kept picture {media.FileName} ({media.Bytes.Length} bytes) as media/{media.Uid}");
                return media.Uid;
            }

            string Name(GroupUser gu) => $"{gu.FirstName} {gu.LastName}".Trim();

            // ------------------------------------------------------------ uppers

            On("PUT", "uppers/user", c => Ok(store.UpperJson(c.Me)));

            // ------------------------------------------------------------ groups

            On("POST", "groups", c =>
            {
                var name = c.Field("name")?.Trim();
                if (string.IsNullOrEmpty(name)) return Fail(BadRequest, "A group needs a name");
                var group = new Group
                {
                    Id = store.NextId(), Name = name, Kind = EnumValue(c.Field("kind"), 0, GroupKinds),
                    AsteriskHost = c.Ctx.Request.Host.Host, Created = Store.Now
                };
                store.Groups.Add(group);
                store.AddToGroup(group, c.Me, c.Account.FirstName, c.Account.LastName, 1);
                Print($"[api] {c.Me.Email} created group #{group.Id} \"{group.Name}\"");
                return Ok(store.GroupJson(group, c.Me));
            });

            On("GET", "groups/user", c => Ok(store.GroupUsers.Where(g => g.UpperId == c.Me.Id && !g.Deleted)
                .Select(g => store.GroupById(g.GroupId)).Where(g => g != null).Select(g => store.GroupJson(g, c.Me)).ToList()));

            On("GET", "groups/{id:long}", c => WithGroup(c, c.Id(), (g, me) => Ok(store.GroupJson(g, c.Me))));

            On("GET", "groups/{id:long}/simplified", c => WithGroup(c, c.Id(), (g, me) => Ok(store.SimplifiedGroupJson(g))));

            On("PUT", "groups/{id:long}", c => WithGroup(c, c.Id(), (g, me) =>
            {
                if (me.Role != 1) return Fail(NotAllowed, "Only a group owner may rename it");
                if (string.IsNullOrWhiteSpace(c.Field("name"))) return Fail(BadRequest, "A group needs a name");
                g.Name = c.Field("name").Trim();
                g.Edited = Store.Now;
                Print($"[api] group #{g.Id} renamed \"{g.Name}\"");
                return Ok(store.GroupJson(g, c.Me));
            }));

            On("GET", "groups/{id:long}/users", c => WithGroup(c, c.Id(), (g, me) =>
                Ok(store.GroupUsers.Where(u => u.GroupId == g.Id && !u.Deleted).Select(store.GroupUserJson).ToList())));

            On("GET", "groups/user/{id:long}/infos", c => WithGroup(c, c.Id(), (g, me) => Ok(store.GroupUserJson(me))));

            On("PUT", "groups/{id:long}/picture", c => WithGroup(c, c.Id(), (g, me) =>
            {
                g.PictureUid = Upload(c, "picture");
                g.Edited = Store.Now;
                Print($"[api] group #{g.Id} picture {(g.PictureUid == null ? "removed" : "set")}");
                return Ok(store.GroupJson(g, c.Me));
            }));

            // The group user routes: the caller itself, or an owner of its group.
            IResult WithGroupUser(Call c, Func<GroupUser, GroupUser, IResult> then)
            {
                var target = store.GroupUserById(c.Id());
                if (target == null || target.Deleted) return Fail(UserNotFound, "Group user not found");
                var me = store.Membership(target.GroupId, c.Me);
                if (me == null) return Fail(UserNotFound, "You are not a member of this group");
                return me.Id == target.Id || me.Role == 1 ? then(target, me) : Fail(NotAllowed, "Only a group owner may change another member");
            }

            On("PUT", "groups/user/{id:long}", c => WithGroupUser(c, (target, me) =>
            {
                if (c.Form.ContainsKey("newrole"))
                {
                    if (me.Role != 1) return Fail(NotAllowed, "Only a group owner may change roles");
                    target.Role = EnumValue(c.Field("newrole"), target.Role, Roles);
                    Print($"[api] group user #{target.Id} role is now {target.Role}");
                }
                if (c.Form.ContainsKey("summary"))
                    target.Summary = c.Field("summary");
                target.Edited = Store.Now;
                return Ok(store.GroupUserJson(target));
            }));

            On("PUT", "groups/user/{id:long}/picture", c => WithGroupUser(c, (target, me) =>
            {
                var upper = store.UpperOf(target);
                if (target.PictureUid != null && upper.AvatarUid == target.PictureUid) upper.AvatarUid = null;
                target.PictureUid = Upload(c, "picture");
                if (target.PictureUid != null) upper.AvatarUid = target.PictureUid;
                target.Edited = Store.Now;
                Print($"[api] group user #{target.Id} avatar {(target.PictureUid == null ? "removed" : "set")}");
                return Ok(store.GroupUserJson(target));
            }));

            On("DELETE", "groups/user/{id:long}", c => WithGroupUser(c, (target, me) =>
            {
                target.Deleted = true;
                var upper = store.UpperOf(target);
                foreach (var member in store.Members.Where(m => m.GroupUserId == target.Id && m.Active).ToList())
                {
                    member.Active = false;
                    var topic = store.TopicById(member.TopicId);
                    if (topic == null) continue;
                    store.AddEvent(topic, member, Store.EventLeft, null);
                    realtime.Push(new[] { upper }, "NotifyTopicMemberRemoved", new { TopicId = topic.Id, GroupId = topic.GroupId });
                }
                realtime.PresenceChanged(upper);
                Print($"[api] group user #{target.Id} ({upper.Email}) removed from group #{target.GroupId}");
                return Ok();
            }));

            // ------------------------------------------------------------ topics

            On("POST", "topics", c =>
            {
                if (!long.TryParse(c.Field("groupid"), out var groupId)) return Fail(GroupNotFound, "Group not found");
                return WithGroup(c, groupId, (g, me) =>
                {
                    var name = c.Field("name")?.Trim();
                    if (string.IsNullOrEmpty(name)) return Fail(BadRequest, "A topic needs a name");
                    var topic = new Topic { Id = store.NextId(), GroupId = g.Id, Name = name, Locked = FormBool(c.Form, "locked"), Created = Store.Now };
                    store.Topics.Add(topic);
                    var member = store.AddToTopic(topic, me, 1);
                    store.AddEvent(topic, member, Store.EventCreate, topic.Name);
                    Print($"[api] {c.Me.Email} created {(topic.Locked ? "private " : "")}topic #{topic.Id} \"{topic.Name}\" in group #{g.Id}");
                    return Ok(store.TopicJson(topic, c.Me));
                });
            });

            On("GET", "topics/{id:long}", c => WithTopic(c, c.Id(), (t, me, member) => Ok(store.TopicJson(t, c.Me))));

            On("GET", "topics/group/{id:long}", c => WithGroup(c, c.Id(), (g, me) =>
                Ok(store.VisibleTopics(g.Id, c.Me).Where(t => store.MemberOf(t, c.Me) != null).Select(t => store.TopicJson(t, c.Me, true)).ToList())));

            On("GET", "topics/group/{id:long}/all", c => WithGroup(c, c.Id(), (g, me) =>
                Ok(store.VisibleTopics(g.Id, c.Me).Select(t => store.TopicJson(t, c.Me, true)).ToList())));

            On("GET", "topics/group/{id:long}/role/{role}", c => WithGroup(c, c.Id(), (g, me) =>
            {
                var role = EnumValue(c.Route("role"), 0, Roles);
                return Ok(store.VisibleTopics(g.Id, c.Me).Where(t => store.MemberOf(t, c.Me)?.Role == role)
                    .Select(t => store.TopicJson(t, c.Me, true)).ToList());
            }));

            On("PUT", "topics/{id:long}/join", c => WithTopic(c, c.Id(), (t, me, member) =>
            {
                if (member == null)
                {
                    member = store.AddToTopic(t, me, 0);
                    store.AddEvent(t, member, Store.EventJoin, null);
                    Print($"[api] {c.Me.Email} joined topic #{t.Id}");
                }
                return Ok(store.TopicJson(t, c.Me));
            }));

            On("PUT", "topics/{id:long}/leave", c => WithTopic(c, c.Id(), (t, me, member) =>
            {
                if (member != null)
                {
                    member.Active = false;
                    store.AddEvent(t, member, Store.EventLeft, null);
                    realtime.LeftTopic(c.Me, t.Id);
                    Print($"[api] {c.Me.Email} left topic #{t.Id}");
                }
                return Ok(store.TopicJson(t, c.Me));
            }));

            On("POST", "topics/{id:long}/invite", c => WithTopic(c, c.Id(), (t, me, member) =>
            {
                if (member == null) return Fail(NotAllowed, "Only a topic member may invite");
                var emails = FormArray(c.Form, "emails").Select(e => e.Trim()).Where(e => e.Contains('@')).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                if (emails.Count == 0) return Fail(BadRequest, "No e-mail to invite");
                var asOwner = FormBool(c.Form, "asowner");
                var group = store.GroupById(t.GroupId);
                foreach (var email in emails)
                {
                    var upper = store.UpperForInvite(email);
                    var account = store.AccountByEmail(email);
                    var gu = store.AddToGroup(group, upper, account?.FirstName ?? email.Split('@')[0], account?.LastName ?? "", 0);
                    if (store.MemberOf(t, upper)?.Role >= (asOwner ? 1 : 0)) continue;
                    var invited = store.AddToTopic(t, gu, asOwner ? 1 : 0);
                    store.AddEvent(t, invited, Store.EventInvited, Name(me));
                    store.Notify(upper, Store.NotifyInviteInTopic, t, 0, $"{Name(me)} invited you to {t.Name}");
                    Print($"[api] {c.Me.Email} invited {email} to topic #{t.Id}{(asOwner ? " as owner" : "")}");
                }
                return Ok(store.TopicJson(t, c.Me));
            }));

            On("PUT", "topics/{id:long}", c => AsTopicOwner(c, c.Id(), (t, me, member) =>
            {
                if (c.Form.ContainsKey("name"))
                {
                    var name = c.Field("name")?.Trim();
                    if (string.IsNullOrEmpty(name)) return Fail(BadRequest, "A topic needs a name");
                    t.Name = name;
                    store.AddEvent(t, member, Store.EventRename, name);
                    Print($"[api] topic #{t.Id} renamed \"{name}\"");
                }
                if (c.Form.ContainsKey("summary")) t.Summary = c.Field("summary");
                if (c.Form.ContainsKey("locked")) t.Locked = FormBool(c.Form, "locked");
                t.Edited = Store.Now;
                return Ok(store.TopicJson(t, c.Me));
            }));

            On("PUT", "topics/{id:long}/summary", c => AsTopicOwner(c, c.Id(), (t, me, member) =>
            {
                t.Summary = c.Field("summary");
                t.Edited = Store.Now;
                return Ok(store.TopicJson(t, c.Me));
            }));

            On("PUT", "topics/{id:long}/lock", c => AsTopicOwner(c, c.Id(), (t, me, member) =>
            {
                t.Locked = FormBool(c.Form, "locked");
                t.Edited = Store.Now;
                return Ok(store.TopicJson(t, c.Me));
            }));

            On("PUT", "topics/{id:long}/state", c => AsTopicOwner(c, c.Id(), (t, me, member) =>
            {
                t.State = EnumValue(c.Field("state"), t.State, States);
                t.Edited = Store.Now;
                return Ok(store.TopicJson(t, c.Me));
            }));

            On("DELETE", "topics/{id:long}", c => AsTopicOwner(c, c.Id(), (t, me, member) =>
            {
                t.Deleted = true;
                Print($"[api] topic #{t.Id} removed");
                return Ok();
            }));

            On("PUT", "topics/{id:long}/picture", c => AsTopicOwner(c, c.Id(), (t, me, member) =>
            {
                t.PictureUid = Upload(c, "picture");
                t.Edited = Store.Now;
                Print($"[api] topic #{t.Id} picture {(t.PictureUid == null ? "removed" : "set")}");
                return Ok(store.TopicJson(t, c.Me));
            }));

            // A topic member changed or removed by an owner of its topic (an owner may also step down itself).
            IResult WithTopicMember(Call c, Func<TopicMember, Topic, IResult> then)
            {
                var target = store.Members.FirstOrDefault(m => m.Id == c.Id() && m.Active);
                var topic = target == null ? null : store.TopicById(target.TopicId);
                if (topic == null) return Fail(UserNotFound, "Topic member not found");
                return AsTopicOwner(c, topic.Id, (t, me, member) => then(target, t));
            }

            On("PUT", "topics/user/{id:long}", c => WithTopicMember(c, (target, t) =>
            {
                target.Role = EnumValue(c.Field("newrole"), target.Role, Roles);
                Print($"[api] topic member #{target.Id} role is now {target.Role}");
                return Ok(store.MemberJson(target));
            }));

            On("DELETE", "topics/user/{id:long}", c => WithTopicMember(c, (target, t) =>
            {
                target.Active = false;
                store.AddEvent(t, target, Store.EventLeft, null);
                var upper = store.UpperOf(store.GroupUserById(target.GroupUserId));
                realtime.Push(new[] { upper }, "NotifyTopicMemberRemoved", new { TopicId = t.Id, GroupId = t.GroupId });
                realtime.LeftTopic(upper, t.Id);
                Print($"[api] {upper.Email} removed from topic #{t.Id}");
                return Ok();
            }));

            // ------------------------------------------------------------ timeline and messages

            IResult Page(Call c, int rows, int skip) => WithTopic(c, c.Id("topicId"), (t, me, member) =>
            {
                var limit = PathDate(c.Route("date")).AddSeconds(1);
                var all = store.Messages.Where(m => m.TopicId == t.Id && !m.Deleted && m.Date < limit).Select(m => (m.Date, Row: (object)new { kind = 2, data = store.MessageJson(m) }))
                    .Concat(store.Events.Where(e => e.TopicId == t.Id && e.Date < limit).Select(e => (e.Date, Row: (object)new { kind = 1, data = store.EventJson(e) })))
                    .OrderByDescending(x => x.Date).ToList();
                return Ok(new { hasPrevious = all.Count > skip + rows, rows = all.Skip(skip).Take(rows).Select(x => x.Row).ToList() });
            });

            On("GET", "timeline/topic/{topicId:long}/from/{date}/rows/{rows:int}", c => Page(c, int.Parse(c.Route("rows")), 0));
            On("GET", "timeline/topic/{topicId:long}/from/{date}/rows/{rows:int}/skip/{skip:int}", c => Page(c, int.Parse(c.Route("rows")), int.Parse(c.Route("skip"))));

            On("GET", "timeline/news/topic/{topicId:long}/from/{date}", c =>
            {
                var since = PathDate(c.Route("date"));
                var topicId = c.Id("topicId");
                var news = store.Messages.Any(m => m.TopicId == topicId && m.Date > since
                    && store.UpperOf(store.GroupUserById(store.Members.First(x => x.Id == m.MemberId).GroupUserId)) != c.Me);
                return JsonResult(news);
            });

            On("GET", "contributions/topic/{topicId:long}/page/{page:int}/rows/{rows:int}", c => WithTopic(c, c.Id("topicId"), (t, me, member) =>
            {
                int page = int.Parse(c.Route("page")), rows = int.Parse(c.Route("rows"));
                var all = store.Messages.Where(m => m.TopicId == t.Id).OrderByDescending(m => m.Date).ToList();
                return Ok(new
                {
                    id = 0, creationDate = Store.Now, page, rows = all.Skip(page * rows).Take(rows).Select(store.MessageJson).ToList(),
                    hasPrev = page > 0, hasNext = (page + 1) * rows < all.Count, totalCount = all.Count
                });
            }));

            IResult MessageAction(Call c, bool mustBeAuthor, Func<Message, Topic, TopicMember, IResult> then)
            {
                var message = store.Messages.FirstOrDefault(m => m.Id == c.Id() && !m.Deleted);
                var topic = message == null ? null : store.TopicById(message.TopicId);
                if (topic == null || !store.CanSee(topic, c.Me)) return Fail(MessageNotFound, "Message not found");
                var member = store.MemberOf(topic, c.Me);
                if (mustBeAuthor && member?.Id != message.MemberId) return Fail(NotAllowed, "Only its author may change a message");
                return then(message, topic, member);
            }

            object MessageEvent(Message m, TopicMember author, bool withText)
            {
                var gu = store.GroupUserById(author.GroupUserId);
                var e = new Dictionary<string, object>
                {
                    ["TopicId"] = m.TopicId, ["MessageId"] = m.Id, ["AuthorTopicMemberId"] = author.Id,
                    ["AuthorFirstName"] = gu.FirstName, ["AuthorLastName"] = gu.LastName, ["IsPicture"] = m.AttachmentUid != null
                };
                if (withText) e["Message"] = m.Content;
                return e;
            }

            On("GET", "contributions/{id:long}", c =>
            {
                var message = store.Messages.FirstOrDefault(m => m.Id == c.Id());
                var topic = message == null ? null : store.TopicById(message.TopicId);
                return topic == null || !store.CanSee(topic, c.Me) ? Fail(MessageNotFound, "Message not found") : Ok(store.MessageJson(message));
            });

            On("POST", "contributions", c =>
            {
                if (!long.TryParse(c.Field("topicid"), out var topicId)) return Fail(TopicNotFound, "Topic not found");
                return WithTopic(c, topicId, (t, me, member) =>
                {
                    if (member == null) return Fail(UserNotFound, "Only a topic member may post");
                    var uid = c.Files.Count > 0 ? Upload(c, "Attachment") : null;
                    var content = c.Field("content") ?? "";
                    if (uid == null && string.IsNullOrWhiteSpace(content)) return Fail(BadRequest, "Empty message");
                    var message = new Message { Id = store.NextId(), TopicId = t.Id, MemberId = member.Id, Content = content, AttachmentUid = uid, Date = Store.Now };
                    store.Messages.Add(message);
                    Print($"[api] {c.Me.Email} in topic #{t.Id}: {(uid != null ? "[picture] " : "")}{content}");
                    var others = store.UppersOf(t).Where(u => u != c.Me).ToList();
                    foreach (var upper in others)
                        store.Notify(upper, Store.NotifyMessageInTopic, t, message.Id, $"{Name(me)} in {t.Name}: {(uid != null ? "a picture" : content)}");
                    realtime.Push(others, "MessageService.SendMessageInTopic", MessageEvent(message, member, true), conn => conn.TopicId == t.Id);
                    return Ok(store.MessageJson(message));
                });
            });

            On("PUT", "contributions/{id:long}", c => MessageAction(c, true, (m, t, member) =>
            {
                m.Content = c.Field("content") ?? "";
                m.Edited = Store.Now;
                Print($"[api] message #{m.Id} edited: {m.Content}");
                realtime.Push(store.UppersOf(t).Where(u => u != c.Me), "MessageService.EditedMessageInTopic", MessageEvent(m, member, false));
                return Ok(store.MessageJson(m));
            }));

            // A message already deleted stays deleted: the other members' apps delete it again on the live deletion.
            On("DELETE", "contributions/{id:long}", c => store.Messages.Any(m => m.Id == c.Id() && m.Deleted) ? Ok() : MessageAction(c, true, (m, t, member) =>
            {
                m.Deleted = true;
                m.Edited = Store.Now;
                Print($"[api] message #{m.Id} deleted");
                realtime.Push(store.UppersOf(t).Where(u => u != c.Me), "MessageService.DeletedMessageInTopic", new { TopicId = t.Id, MessageId = m.Id });
                return Ok();
            }));

            // ------------------------------------------------------------ media

            IResult Media(Call c, int width, int height, bool fill)
            {
                if (!store.Media.TryGetValue(c.Route("uid"), out var media)) return Results.Text("Media not found", "text/plain", null, 404);
                if (width <= 0 || height <= 0) return Results.Bytes(media.Bytes, media.ContentType);
                var key = $"{media.Uid}/{width}/{height}/{fill}";
                if (!thumbnails.TryGetValue(key, out var thumb))
                    thumbnails[key] = thumb = Thumbnail(media, width, height, fill);
                return Results.Bytes(thumb.Bytes, thumb.Type);
            }

            On("GET", "media/{uid}", c => Media(c, 0, 0, false));
            On("GET", "media/thumbnail/{w:int}/{h:int}/{uid}", c => Media(c, int.Parse(c.Route("w")), int.Parse(c.Route("h")), false));
            On("GET", "media/thumbnail/fill/{w:int}/{h:int}/{uid}", c => Media(c, int.Parse(c.Route("w")), int.Parse(c.Route("h")), true));

            // ------------------------------------------------------------ notifications

            IEnumerable<Notification> Mine(Call c) => store.Notifications.Where(n => n.UpperId == c.Me.Id);
            List<object> Listed(IEnumerable<Notification> list) => list.OrderByDescending(n => n.Date).Select(store.NotificationJson).ToList();

            On("GET", "notification/user/all", c => Ok(Listed(Mine(c))));
            On("DELETE", "notification/user/all", c =>
            {
                store.Notifications.RemoveAll(n => n.UpperId == c.Me.Id);
                return Ok();
            });
            On("GET", "notification/user/from/{date}", c =>
            {
                var from = PathDate(c.Route("date"));
                return Ok(Listed(Mine(c).Where(n => n.Date >= from)));
            });
            On("GET", "notification/user/news/from/{date}", c =>
            {
                var from = PathDate(c.Route("date"));
                return JsonResult(Mine(c).Any(n => n.Date >= from));
            });
            On("GET", "notification/user/unread/count", c => Results.Text(Mine(c).Count(n => !n.Read).ToString(), "text/plain"));
            On("PUT", "notification/user/read/all", c =>
            {
                foreach (var n in Mine(c)) n.Read = true;
                return Ok();
            });
            On("PUT", "notification/read/{id:long}", c =>
            {
                var n = Mine(c).FirstOrDefault(x => x.Id == c.Id());
                if (n == null) return Fail(BadRequest, "Notification not found");
                n.Read = true;
                return Ok(store.NotificationJson(n));
            });
            On("PUT", "notification/read", c =>
            {
                var ids = FormArray(c.Form, "ids").Select(long.Parse).ToHashSet();
                var read = Mine(c).Where(n => ids.Contains(n.Id)).ToList();
                foreach (var n in read) n.Read = true;
                return Ok(Listed(read));
            });
            On("DELETE", "notification/{id:long}", c =>
            {
                store.Notifications.RemoveAll(n => n.UpperId == c.Me.Id && n.Id == c.Id());
                return Ok();
            });

            // ------------------------------------------------------------ devices

            On("PUT", "device/register", c =>
            {
                var id = c.Field("registrationid");
                var device = string.IsNullOrEmpty(id) ? null : store.Devices.FirstOrDefault(d => d.RegistrationId == id);
                if (device == null)
                {
                    device = new Device { Id = store.NextId(), RegistrationId = Store.NewKey(), Created = Store.Now };
                    store.Devices.Add(device);
                }
                device.UpperId = c.Me.Id;
                device.Handle = c.Field("handle");
                device.Platform = c.Field("platform");
                device.Manufacturer = c.Field("manufacturer");
                device.Model = c.Field("model");
                device.OS = c.Field("os");
                Print($"[api] device {device.RegistrationId} registered for {c.Me.Email} ({device.Platform}, {device.Manufacturer} {device.Model}, push handle {device.Handle})");
                return Ok(new { id = device.Id, creationDate = device.Created, registrationId = device.RegistrationId, handle = device.Handle });
            });

            // Open: the registration id is the device's own key, and the device unregisters once its push
            // token is gone, which may be after its sign-out.
            On("DELETE", "device/register/{id}", c =>
            {
                var removed = store.Devices.RemoveAll(d => d.RegistrationId == c.Route("id"));
                Print($"[api] device {c.Route("id")} {(removed > 0 ? "unregistered" : "was not registered")}");
                return Ok();
            }, open: true);

            // ------------------------------------------------------------ chat rooms

            On("GET", "chatrooms/with/{id:long}", c =>
            {
                var other = store.GroupUserById(c.Id());
                if (other == null || other.Deleted) return Fail(UserNotFound, "Group user not found");
                return WithGroup(c, other.GroupId, (g, me) =>
                {
                    var pair = new[] { me.Id, other.Id };
                    var room = store.ChatRooms.FirstOrDefault(r => r.GroupId == g.Id && r.GroupUserIds.OrderBy(x => x).SequenceEqual(pair.OrderBy(x => x)));
                    if (room == null)
                    {
                        room = new ChatRoom { Id = store.NextId(), GroupId = g.Id, GroupUserIds = pair.Distinct().ToArray(), Created = Store.Now };
                        store.ChatRooms.Add(room);
                        Print($"[api] chat room #{room.Id} opened between group users #{me.Id} and #{other.Id}");
                    }
                    return Ok(store.ChatRoomJson(room, c.Me));
                });
            });

            On("GET", "chatrooms/{id:long}", c => WithGroup(c, c.Id(), (g, me) =>
                Ok(store.ChatRooms.Where(r => r.GroupId == g.Id && r.GroupUserIds.Contains(me.Id)).Select(r => store.ChatRoomJson(r, c.Me)).ToList())));

            // ------------------------------------------------------------ capture packs

            IEnumerable<CapturePack> Packs(Call c) => store.CapturePacks.Where(p => p.UpperId == c.Me.Id);
            IEnumerable<CapturePack> Active(Call c) => Packs(c).Where(p => p.Used.Count < p.Count && p.Validity >= Store.Now).OrderBy(p => p.Validity);

            On("POST", "captures/user", c =>
            {
                var pack = new CapturePack
                {
                    Id = store.NextId(), UpperId = c.Me.Id, Count = int.TryParse(c.Field("capturenumber"), out var n) ? n : 0,
                    Kind = EnumValue(c.Field("kind"), 0, PackKinds), Validity = ParseClientDate(c.Field("expirationdate")) ?? Store.Now.AddDays(30), Created = Store.Now
                };
                store.CapturePacks.Add(pack);
                Print($"[api] capture pack #{pack.Id} of {pack.Count} for {c.Me.Email}, valid until {pack.Validity:s}");
                return Ok(store.CapturePackJson(pack));
            });
            On("PUT", "captures/user", c =>
            {
                var pack = Active(c).FirstOrDefault();
                if (pack == null) return Fail(CapturePackNotFound, "No capture left");
                pack.Used.Add((store.NextId(), Store.Now));
                return Ok(store.CapturePackJson(pack));
            });
            On("GET", "captures/user", c => Ok(Active(c).Select(store.CapturePackJson).ToList()));
            On("GET", "captures/user/all", c => Ok(Packs(c).Select(store.CapturePackJson).ToList()));
            On("GET", "captures/{id:long}", c =>
            {
                var pack = Packs(c).FirstOrDefault(p => p.Id == c.Id());
                return pack == null ? Fail(CapturePackNotFound, "Capture pack not found") : Ok(store.CapturePackJson(pack));
            });
        }

        /// <summary>A DateTime the client sent with ToString() in its own culture.</summary>
        static DateTime? ParseClientDate(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            foreach (var culture in new[] { CultureInfo.InvariantCulture, CultureInfo.CurrentCulture, new CultureInfo("en-US"), new CultureInfo("fr-FR"), new CultureInfo("en-GB") })
                if (DateTime.TryParse(text, culture, DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal, out var date))
                    return date;
            return null;
        }

        /// <summary>
        /// A picture scaled to fit inside width x height, or to fill it (cropped in the middle).
        /// Anything that is not a picture is served as it is.
        /// </summary>
        static (byte[], string) Thumbnail(MediaItem media, int width, int height, bool fill)
        {
            using var source = SKBitmap.Decode(media.Bytes);
            if (source == null) return (media.Bytes, media.ContentType);
            float sx = (float)width / source.Width, sy = (float)height / source.Height;
            float scale = fill ? Math.Max(sx, sy) : Math.Min(sx, sy);
            int w = fill ? width : Math.Max(1, (int)Math.Round(source.Width * scale));
            int h = fill ? height : Math.Max(1, (int)Math.Round(source.Height * scale));
            float cropW = w / scale, cropH = h / scale;
            var from = SKRect.Create((source.Width - cropW) / 2, (source.Height - cropH) / 2, cropW, cropH);
            using var surface = SKSurface.Create(new SKImageInfo(w, h));
            surface.Canvas.Clear(SKColors.Transparent);
            using (var image = SKImage.FromBitmap(source))
                surface.Canvas.DrawImage(image, from, SKRect.Create(w, h), new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));
            using var snapshot = surface.Snapshot();
            var jpeg = media.ContentType.Contains("jpeg") || media.ContentType.Contains("jpg");
            using var data = snapshot.Encode(jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, 90);
            return (data.ToArray(), jpeg ? "image/jpeg" : "image/png");
        }
    }
}
