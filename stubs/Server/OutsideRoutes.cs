// Stand-in for the forum (Discourse posts.json under /forum/) and the avatar lookup (Gravatar-style, under /gravatar/).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static WelvaDex.Stubs.Server.Program;

namespace WelvaDex.Stubs.Server
{
    public static class OutsideRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
            // Forum: a feedback post is kept and printed; GET lists the kept posts.
            app.MapPost("/forum/posts.json", (RequestDelegate)(async ctx =>
            {
                var (f, files) = await ReadForm(ctx.Request);
                object post;
                lock (store.Gate)
                {
                    post = new
                    {
                        id = store.NextId(), topic_id = store.ForumPosts.Count + 1, title = f.GetValueOrDefault("title"),
                        category = f.GetValueOrDefault("category"), username = f.GetValueOrDefault("api_user"), raw = f.GetValueOrDefault("raw"),
                        created_at = Store.Now
                    };
                    store.ForumPosts.Add(post);
                }
                Print($"[forum] new post \"{f.GetValueOrDefault("title")}\" in category {f.GetValueOrDefault("category")}:\n{f.GetValueOrDefault("raw")}");
                await JsonResult(post).ExecuteAsync(ctx);
            }));

            app.MapGet("/forum/posts.json", (RequestDelegate)(ctx =>
            {
                IResult result;
                lock (store.Gate) result = JsonResult(new { latest_posts = store.ForumPosts.ToList() });
                return result.ExecuteAsync(ctx);
            }));

            // Avatar lookup by the md5 of the lower-cased e-mail: known for accounts that have a picture.
            Upper ByHash(string hash) => store.Uppers.FirstOrDefault(u => u.AvatarUid != null && Store.Md5(u.Email) == hash);

            IResult Profile(HttpContext ctx, string hash)
            {
                var upper = ByHash(hash);
                if (upper == null) return JsonResult("User not found", 404);
                var url = $"{Origin(ctx.Request)}/gravatar/avatar/{hash}";
                return JsonResult(new
                {
                    entry = new[] { new { id = upper.Id, hash, thumbnailUrl = url, photos = new[] { new { value = url, type = "thumbnail" } } } }
                });
            }

            IResult Picture(string hash)
            {
                var upper = ByHash(hash);
                // Size and default-image queries are ignored, and an unknown hash gives a 404 text
                // reply, whereas Gravatar by default serves a placeholder image.
                return upper != null && store.Media.TryGetValue(upper.AvatarUid, out var media)
                    ? Results.Bytes(media.Bytes, media.ContentType)
                    : Results.Text("Not found", "text/plain", null, 404);
            }

            app.MapGet("/gravatar/{hash}.json", (RequestDelegate)(ctx =>
            {
                IResult result;
                lock (store.Gate) result = Profile(ctx, ((string)ctx.Request.RouteValues["hash"]).ToLowerInvariant());
                return result.ExecuteAsync(ctx);
            }));

            app.MapGet("/gravatar/avatar/{hash}", (RequestDelegate)(ctx =>
            {
                IResult result;
                lock (store.Gate) result = Picture(((string)ctx.Request.RouteValues["hash"]).ToLowerInvariant());
                return result.ExecuteAsync(ctx);
            }));
        }
    }
}
