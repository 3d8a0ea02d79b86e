// Stand-in for the speech recognition websocket (the client's Bing Speech interactive protocol): each turn's audio is recognised by Debian's pocketsphinx (pocketsphinx_batch, en-us model).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static WelvaDex.Stubs.Server.Program;

namespace WelvaDex.Stubs.Server
{
    /// <summary>
    /// Text frames are "Path:p\r\nX-RequestId:id\r\nContent-Type:...\r\n\r\n{json}"; audio frames are
    /// [int16 big-endian header length][headers][16 kHz mono 16-bit PCM]. A turn starts with the "audio"
    /// text message or with audio under a request id not heard yet; it ends with its phrase once 0.8 s of
    /// silence follows speech (or after 20 s of speech), or with InitialSilenceTimeout after 5 s without speech.
    /// </summary>
    public class Speech
    {
        public const string Route = "/speech/recognition/interactive/cognitiveservices/v1";
        const int Second = 32000;

        readonly Store store;
        readonly WebSocket socket;
        readonly int nbest;
        readonly HashSet<string> ended = new HashSet<string>();
        Task work = Task.CompletedTask;
        string turn;
        MemoryStream audio;
        long speechAt, silence, hypothesisAt;
        volatile bool hypothesizing;

        public Speech(Store store, WebSocket socket = null, int nbest = 0) => (this.store, this.socket, this.nbest) = (store, socket, nbest);

        public void Map(WebApplication app) => app.Map(Route, (RequestDelegate)Accept);

        async Task Accept(HttpContext ctx)
        {
            bool known;
            lock (store.Gate) known = Bearer(ctx.Request) is string token && store.Accounts.Any(a => a.SpeechToken == token);
            if (!ctx.WebSockets.IsWebSocketRequest || !known)
            {
                ctx.Response.StatusCode = known ? 400 : 401;
                await ctx.Response.WriteAsync(known ? "Websocket only" : "Invalid or missing speech token");
                return;
            }
            int.TryParse(ctx.Request.Query["format"] == "detailed" ? ctx.Request.Query["nbest"].ToString() : "0", out var n);
            // The language parameter is only printed and never reaches pocketsphinx_batch, unlike
            // Bing Speech, which recognises speech in the language it is asked for.
            Print($"[speech] connected, language {ctx.Request.Query["language"]}, {n} alternatives");
            await new Speech(store, await ctx.WebSockets.AcceptWebSocketAsync(), n).Run();
            Print("[speech] disconnected");
        }

        async Task Run()
        {
            var buffer = new byte[64 * 1024];
            var message = new MemoryStream();
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close) break;
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage) continue;
                    var bytes = message.ToArray();
                    message.SetLength(0);
                    int headers = bytes.Length > 1 ? bytes[0] << 8 | bytes[1] : 0;
                    if (result.MessageType == WebSocketMessageType.Binary)
                        OnAudio(Header(Encoding.UTF8.GetString(bytes, 2, headers), "X-RequestId"), bytes[(2 + headers)..]);
                    else if (Header(Encoding.UTF8.GetString(bytes), "Path") == "audio")
                        StartTurn(Header(Encoding.UTF8.GetString(bytes), "X-RequestId"));
                }
                if (socket.State == WebSocketState.CloseReceived)
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None);
            }
            catch (Exception) { }
        }

        static string Header(string text, string name) => Regex.Match(text, name + @":[ ]*([^\r\n]*)").Groups[1].Value;

        void StartTurn(string id)
        {
            // A new turn ends the one still open: audio sent later under its id is dropped.
            if (turn != null) ended.Add(turn);
            (turn, audio, speechAt, silence) = (id, new MemoryStream(), -1, 0);
            Then(() => Send("turn.start", id, new { }));
        }

        void OnAudio(string id, byte[] pcm)
        {
            if (id == "" || ended.Contains(id)) return;
            if (id != turn) StartTurn(id);
            // The client's first chunk starts with a 44-byte RIFF header.
            if (pcm.Length >= 44 && Encoding.ASCII.GetString(pcm, 0, 4) == "RIFF") pcm = pcm[44..];
            audio.Write(pcm);
            double energy = 0;
            for (int i = 0; i + 1 < pcm.Length; i += 2) energy += Math.Pow(BitConverter.ToInt16(pcm, i), 2);
            bool voiced = pcm.Length > 1 && Math.Sqrt(energy / (pcm.Length / 2)) > 300;
            long at = speechAt, length = audio.Length;
            if (speechAt < 0)
            {
                if (voiced)
                {
                    speechAt = hypothesisAt = at = length - pcm.Length;
                    Then(() => Send("speech.startDetected", id, new { Offset = Ticks(at) }));
                }
                else if (length > 5 * Second) End(false);
                return;
            }
            silence = voiced ? 0 : silence + pcm.Length;
            if (silence >= Second * 8 / 10 || length - speechAt > 20 * Second)
                End(true);
            else if (length - hypothesisAt >= Second && !hypothesizing)
            {
                // One hypothesis at a time, so the phrase never waits behind several.
                (hypothesisAt, hypothesizing) = (length, true);
                var sound = audio.ToArray();
                Then(async () =>
                {
                    string text;
                    try { text = Recognise(sound, 0).Select(r => r.Text).FirstOrDefault(); }
                    finally { hypothesizing = false; }
                    if (text == null) return;
                    Print($"[speech] {id}: hypothesis \"{text}\"");
                    await Send("speech.hypothesis", id, new { Text = text, Offset = Ticks(at), Duration = Ticks(length - at) });
                });
            }
        }

        /// <summary>Ends the turn: its phrase (with the N best, their confidences from pocketsphinx's scores), then turn.end.</summary>
        void End(bool heard)
        {
            var (id, sound, at) = (turn, audio.ToArray(), Math.Max(speechAt, 0));
            ended.Add(id);
            turn = null;
            Then(async () =>
            {
                var results = heard ? Recognise(sound, Math.Max(nbest, 1)) : new List<(string Text, double Score)>();
                var status = !heard ? "InitialSilenceTimeout" : results.Count == 0 ? "NoMatch" : "Success";
                if (heard) await Send("speech.endDetected", id, new { Offset = Ticks(sound.Length) });
                var weights = results.Select(r => Math.Pow(1.0001, r.Score - results[0].Score)).ToList();
                var best = results.Select((r, i) => new { Confidence = Math.Round(weights[i] / weights.Sum(), 4), Lexical = r.Text, ITN = r.Text, MaskedITN = r.Text, Display = r.Text }).ToList();
                Print($"[speech] {id}: {status} \"{best.FirstOrDefault()?.Display}\"");
                await Send("speech.phrase", id, nbest > 0
                    ? new { RecognitionStatus = status, Offset = Ticks(at), Duration = Ticks(sound.Length - at), NBest = best }
                    : (object)new { RecognitionStatus = status, DisplayText = best.FirstOrDefault()?.Display, Offset = Ticks(at), Duration = Ticks(sound.Length - at) });
                await Send("turn.end", id, new { });
            });
        }

        static long Ticks(long bytes) => bytes * 10_000_000 / Second;

        /// <summary>Sends and recognitions run one after the other, in the order they were asked for.</summary>
        void Then(Func<Task> job) =>
            work = work.ContinueWith(async _ =>
            {
                try { await job(); }
                catch (Exception ex) { Print($"[speech] {ex.Message}"); }
            }).Unwrap();

        Task Send(string path, string id, object body) => socket.State != WebSocketState.Open ? Task.CompletedTask : socket.SendAsync(
            Encoding.UTF8.GetBytes($"Path:{path}\r\nX-RequestId:{id}\r\nContent-Type:application/json; charset=utf-8\r\n\r\n{JsonSerializer.Serialize(body, Json)}"),
            WebSocketMessageType.Text, true, CancellationToken.None);

        /// <summary>
        /// Runs pocketsphinx_batch on the PCM: its N best (text, score) best first, or with none asked its one hypothesis.
        /// </summary>
        static List<(string Text, double Score)> Recognise(byte[] pcm, int count)
        {
            var dir = Directory.CreateTempSubdirectory("welvadex-speech-").FullName;
            try
            {
                File.WriteAllBytes(Path.Combine(dir, "turn.raw"), pcm);
                File.WriteAllText(Path.Combine(dir, "ctl"), "turn\n");
                var start = new ProcessStartInfo("pocketsphinx_batch") { WorkingDirectory = dir, RedirectStandardOutput = true };
                foreach (var arg in new[] { "-adcin", "yes", "-cepdir", dir, "-cepext", ".raw", "-ctl", "ctl", "-hyp", "hyp", "-logfn", "log",
                                            "-nbest", count.ToString(), "-nbestdir", dir, "-nbestext", ".nbest" })
                    start.ArgumentList.Add(arg);
                using (var process = Process.Start(start))
                {
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }
                var file = Path.Combine(dir, count > 0 ? "turn.nbest" : "hyp");
                return (File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                    .Select(line => Regex.Match(line, @"^(.*?)\s+\(?(?:turn\s+)?(-?\d+)\)?$"))
                    .Where(m => m.Success)
                    .Select(m => (Text: Regex.Replace(Regex.Replace(m.Groups[1].Value, @"<[^>]*>|\[[^\]]*\]", ""), @"\s+", " ").Trim(), Score: double.Parse(m.Groups[2].Value)))
                    .Where(r => r.Text != "" && r.Text != "(null)")
                    .GroupBy(r => r.Text).Select(g => g.First())
                    .OrderByDescending(r => r.Score).Take(Math.Max(count, 1)).ToList();
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
