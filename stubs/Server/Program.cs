// Stand-in for WelvaDex's outside servers (REST API, sign-in server, realtime websocket, speech recognition, forum, avatar lookup), one in-memory process on a loopback address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace WelvaDex.Stubs.Server
{
    public record Upload(string Name, string FileName, string ContentType, byte[] Bytes);

    public static class Program
    {
        public const string Title = "WelvaDex stand-in server: the REST API, sign-in server, realtime websocket, speech recognition, forum and avatar lookup the client talks to (state in memory)";

        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNamingPolicy = null, DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static readonly object printGate = new object();

        public static void Print(string line)
        {
            lock (printGate) Console.WriteLine(line);
        }

        public static async Task Main(string[] args)
        {
            Print(Title);
            var app = Create(args);
            await app.StartAsync();
            foreach (var line in Describe(app)) Print(line);
            await app.WaitForShutdownAsync();
        }

        /// <summary>
        /// Builds the server on the address it is given (--urls or ASPNETCORE_URLS), 127.0.0.1:5000 when none.
        /// Tests may build it on port 0 and read the chosen address back with <see cref="BaseUrl"/>.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5000");
            builder.Logging.ClearProviders();
            builder.Services.Configure<Microsoft.AspNetCore.Server.Kestrel.Core.KestrelServerOptions>(o => o.Limits.MaxRequestBodySize = null);

            var app = builder.Build();
            var store = new Store();
            var realtime = new Realtime(store);

            app.Use(async (ctx, next) =>
            {
                try
                {
                    await next();
                }
                catch (Exception ex)
                {
                    Print($"[http] {ctx.Request.Method} {ctx.Request.Path} failed: {ex}");
                    if (!ctx.Response.HasStarted) ctx.Response.StatusCode = 500;
                }
                Print($"[http] {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
            });
            app.UseWebSockets();

            ApiRoutes.Map(app, store, realtime);
            AuthRoutes.Map(app, store);
            OutsideRoutes.Map(app, store);
            realtime.Map(app);
            new Speech(store).Map(app);

            app.MapFallback(ctx =>
            {
                Print($"[http] no such route: {ctx.Request.Method} {ctx.Request.Path}");
                ctx.Response.StatusCode = 404;
                return ctx.Response.WriteAsync("Not found");
            });
            return app;
        }

        public static string BaseUrl(WebApplication app) =>
            app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');

        public static IEnumerable<string> Describe(WebApplication app)
        {
            var url = BaseUrl(app);
            var ws = "ws" + url.Substring(4);
            yield return $"Listening on {url}";
            yield return $"  APIServiceEndpoint  = {url}/api/";
            yield return $"  AuthServiceEndpoint = {url}/auth/";
            yield return $"  realtime websocket  = {ws}   (the client appends /ws/?access_token=...)";
            yield return $"  SpeechServiceEndpoint = {ws}   (the client appends {Speech.Route})";
            yield return $"  forum (Discourse)   = {url}/forum/";
            yield return $"  avatar (Gravatar)   = {url}/gravatar/";
        }

        // ---------------------------------------------------------------- helpers shared by the routes

        /// <summary>Origin of the request, e.g. http://127.0.0.1:5000.</summary>
        public static string Origin(HttpRequest request) => $"{request.Scheme}://{request.Host}";

        public static string Bearer(HttpRequest request)
        {
            string header = request.Headers.Authorization;
            if (header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                return header.Substring(7).Trim();
            string query = request.Query["access_token"];
            return string.IsNullOrEmpty(query) ? null : query;
        }

        public static IResult JsonResult(object value, int status = 200) =>
            Results.Text(JsonSerializer.Serialize(value, Json), "application/json", null, status);

        public static IResult Ok(object data = null) =>
            JsonResult(new Dictionary<string, object> { ["success"] = true, ["errorCode"] = 0, ["data"] = data });

        public static IResult Fail(int code, string message) =>
            JsonResult(new Dictionary<string, object> { ["success"] = false, ["errorCode"] = code, ["errorMessage"] = message });

        /// <summary>Form fields (url-encoded or multipart) with case-insensitive keys, and the uploaded files read whole.</summary>
        public static async Task<(Dictionary<string, string> Fields, List<Upload> Files)> ReadForm(HttpRequest request)
        {
            var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var files = new List<Upload>();
            if (!request.HasFormContentType) return (fields, files);
            var form = await request.ReadFormAsync();
            foreach (var pair in form) fields[pair.Key] = pair.Value.ToString();
            foreach (var file in form.Files)
            {
                using var stream = new System.IO.MemoryStream();
                await file.CopyToAsync(stream);
                files.Add(new Upload(file.Name, file.FileName, file.ContentType, stream.ToArray()));
            }
            return (fields, files);
        }

        /// <summary>Values sent as name[0], name[1], ...</summary>
        public static List<string> FormArray(Dictionary<string, string> fields, string name)
        {
            var list = new List<string>();
            for (int i = 0; fields.TryGetValue($"{name}[{i}]", out var v); i++) list.Add(v);
            return list;
        }

        public static bool FormBool(Dictionary<string, string> fields, string name) =>
            fields.TryGetValue(name, out var v) && bool.TryParse(v, out var b) && b;

        /// <summary>An enum sent by name (any case) or number; names maps each name to its value.</summary>
        public static int EnumValue(string text, int fallback, params (string Name, int Value)[] names)
        {
            if (string.IsNullOrWhiteSpace(text)) return fallback;
            if (int.TryParse(text, out var n)) return n;
            foreach (var (name, value) in names)
                if (string.Equals(name, text.Trim(), StringComparison.OrdinalIgnoreCase)) return value;
            return fallback;
        }

        /// <summary>Dates in paths come as ToString("s"), with no zone: read as UTC.</summary>
        public static DateTime PathDate(string text) =>
            DateTime.Parse(Uri.UnescapeDataString(text), System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal);
    }
}
