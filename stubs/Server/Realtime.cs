// Stand-in for WelvaDex's realtime websocket (/ws/): presence per group and topic, and the pushes the client listens for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using static WelvaDex.Stubs.Server.Program;

namespace WelvaDex.Stubs.Server
{
    /// <summary>One open websocket of a signed-in user, with where that user is.</summary>
    public class Conn
    {
        public WebSocket Socket;
        public Upper Upper;
        public long TopicId, GroupId;
        public bool Microphone;
        public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
    }

    /// <summary>
    /// Messages are {"Path":..., "Payload":...}. Everything here runs under the store's lock; what
    /// is to be sent is queued and sent by <see cref="Flush"/> once the lock is released.
    /// </summary>
    public class Realtime
    {
        readonly Store store;
        readonly List<Conn> conns = new List<Conn>();
        readonly List<(Conn Conn, string Text)> outbox = new List<(Conn, string)>();

        public Realtime(Store store) => this.store = store;

        public void Map(WebApplication app)
        {
            // Matches /ws and /ws/ alike.
            app.Map("/ws", (RequestDelegate)Accept);
        }

        async Task Accept(HttpContext ctx)
        {
            if (!ctx.WebSockets.IsWebSocketRequest)
            {
                ctx.Response.StatusCode = 400;
                await ctx.Response.WriteAsync("Websocket only");
                return;
            }
            Conn conn;
            lock (store.Gate)
            {
                var account = store.AccountByToken(Bearer(ctx.Request));
                conn = account == null ? null : new Conn { Upper = store.EnsureUpper(account) };
            }
            if (conn == null)
            {
                ctx.Response.StatusCode = 401;
                await ctx.Response.WriteAsync("Invalid or missing bearer token");
                return;
            }
            conn.Socket = await ctx.WebSockets.AcceptWebSocketAsync();
            lock (store.Gate)
            {
                conns.Add(conn);
                PresenceChanged(conn.Upper);
            }
            Print($"[ws] {conn.Upper.Email} connected");
            await Flush();

            var buffer = new byte[16 * 1024];
            var text = new StringBuilder();
            try
            {
                while (conn.Socket.State == WebSocketState.Open)
                {
                    var result = await conn.Socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close) break;
                    text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    if (!result.EndOfMessage) continue;
                    var message = text.ToString();
                    text.Clear();
                    lock (store.Gate) Handle(conn, message);
                    await Flush();
                }
            }
            catch (Exception) { }
            finally
            {
                lock (store.Gate)
                {
                    conns.Remove(conn);
                    LeftTopic(conn.Upper, conn.TopicId);
                    PresenceChanged(conn.Upper);
                }
                Print($"[ws] {conn.Upper.Email} disconnected");
                await Flush();
                if (conn.Socket.State == WebSocketState.Open || conn.Socket.State == WebSocketState.CloseReceived)
                    try { await conn.Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None); } catch (Exception) { }
            }
        }

        void Handle(Conn conn, string message)
        {
            string path;
            JObject payload;
            try
            {
                // Newtonsoft reads the client's ping, { path : 'ping' }, which is not strict JSON.
                var json = JObject.Parse(message);
                path = (string)(json["Path"] ?? json["path"]);
                var token = json["Payload"] ?? json["Data"];
                payload = token is JValue v && v.Type == JTokenType.String ? JObject.Parse((string)v) : token as JObject ?? new JObject();
            }
            catch (Exception) { Print($"[ws] {conn.Upper.Email}: not a JSON object: {message}"); return; }
            if (string.Equals(path, "ping", StringComparison.OrdinalIgnoreCase)) return;
            Print($"[ws] {conn.Upper.Email}: {path} {payload.ToString(Newtonsoft.Json.Formatting.None)}");

            switch (path)
            {
                case "UserService.SetCurrentTopic":
                    var topic = store.TopicById((long?)payload["CurrentTopicId"] ?? 0);
                    var oldTopic = conn.TopicId;
                    if (topic == null || !store.CanSee(topic, conn.Upper)) { conn.TopicId = 0; }
                    else { conn.TopicId = topic.Id; conn.GroupId = topic.GroupId; }
                    TopicChanged(conn, oldTopic);
                    break;
                case "UserService.ResetCurrentTopic":
                    var previous = conn.TopicId;
                    conn.TopicId = 0;
                    TopicChanged(conn, previous);
                    break;
                case "UserService.SetMicrophoneState":
                    conn.Microphone = (bool?)payload["MicrophoneIsActive"] ?? false;
                    TopicChanged(conn, conn.TopicId);
                    break;
                case "UserService.GetActiveGroupUsersInTopic":
                    var inTopic = conn.TopicId == 0 ? new List<object>()
                        : Online(c => c.TopicId == conn.TopicId, conn.GroupId).ToList();
                    Queue(conn, path, new { ActiveGroupUsers = inTopic });
                    break;
                case "UserService.GetActiveGroupUsers":
                    var groups = conn.GroupId != 0 ? new[] { conn.GroupId }
                        : store.GroupUsers.Where(g => g.UpperId == conn.Upper.Id && !g.Deleted).Select(g => g.GroupId).ToArray();
                    Queue(conn, path, new { ActiveGroupUsers = groups.SelectMany(g => Online(c => true, g)).ToList() });
                    break;
                default:
                    Print($"[ws] unknown path {path}");
                    break;
            }
        }

        /// <summary>The connected members of a group (one entry per user) as RealtimeGroupUser.</summary>
        IEnumerable<object> Online(Func<Conn, bool> where, long groupId)
        {
            foreach (var conn in conns.Where(where).GroupBy(c => c.Upper).Select(g => g.Last()))
            {
                var gu = store.Membership(groupId, conn.Upper);
                if (gu == null) continue;
                yield return new
                {
                    Id = gu.Id, CurrentTopicId = conn.TopicId, CurrentGroupId = conn.GroupId, MicrophoneIsActive = conn.Microphone,
                    SpeakerIsActive = false, State = 1, FirstName = gu.FirstName, LastName = gu.LastName
                };
            }
        }

        void TopicChanged(Conn conn, long oldTopic)
        {
            foreach (var other in conns.Where(c => c.Upper != conn.Upper && c.TopicId != 0 && (c.TopicId == oldTopic || c.TopicId == conn.TopicId)))
                Queue(other, "UserService.TopicUppersChange", new { });
            PresenceChanged(conn.Upper);
        }

        /// <summary>Tells the users who share a group with this one that who is online has changed.</summary>
        public void PresenceChanged(Upper upper)
        {
            var groups = store.GroupUsers.Where(g => g.UpperId == upper.Id).Select(g => g.GroupId).ToHashSet();
            foreach (var other in conns.Where(c => c.Upper != upper && store.GroupUsers.Any(g => g.UpperId == c.Upper.Id && !g.Deleted && groups.Contains(g.GroupId))))
                Queue(other, "UserService.GroupUppersChange", new { });
        }

        /// <summary>A user no longer in a topic (left, removed, disconnected): its peers there re-ask who is in.</summary>
        public void LeftTopic(Upper upper, long topicId)
        {
            if (topicId == 0) return;
            foreach (var conn in conns.Where(c => c.Upper == upper && c.TopicId == topicId)) conn.TopicId = 0;
            foreach (var other in conns.Where(c => c.Upper != upper && c.TopicId == topicId))
                Queue(other, "UserService.TopicUppersChange", new { });
        }

        /// <summary>Sends to every open websocket of these users (those that match where, if given).</summary>
        public void Push(IEnumerable<Upper> to, string path, object payload, Func<Conn, bool> where = null)
        {
            var uppers = to.ToHashSet();
            foreach (var conn in conns.Where(c => uppers.Contains(c.Upper) && (where == null || where(c))))
            {
                Queue(conn, path, payload);
                Print($"[ws] push {path} to {conn.Upper.Email}");
            }
        }

        void Queue(Conn conn, string path, object payload) =>
            outbox.Add((conn, System.Text.Json.JsonSerializer.Serialize(new { Path = path, Payload = payload }, Json)));

        public async Task Flush()
        {
            List<(Conn Conn, string Text)> sending;
            lock (store.Gate)
            {
                sending = outbox.ToList();
                outbox.Clear();
            }
            foreach (var (conn, text) in sending)
            {
                await conn.SendLock.WaitAsync();
                try
                {
                    if (conn.Socket?.State == WebSocketState.Open)
                        await conn.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
                }
                catch (Exception) { }
                finally { conn.SendLock.Release(); }
            }
        }
    }
}
