// Stand-in for WelvaDex's sign-in server under /auth/: OpenID discovery, tokens, user info and the account routes.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static WelvaDex.Stubs.Server.Program;

namespace WelvaDex.Stubs.Server
{
    /// <summary>
    /// Accounts sign in with their password or, for Google/Facebook, with the token the device's
    /// provider stand-in hands over: "ext:&lt;provider&gt;:&lt;email&gt;" (e.g. "ext:Google:ann@example.com").
    /// The first such sign-in creates the account with that provider.
    /// </summary>
    public static class AuthRoutes
    {
        const int ExpiresIn = 3600;

        public static void Map(WebApplication app, Store store)
        {
            // Every handler runs under the store's lock, with the request's form fields.
            void On(string method, string pattern, Func<HttpContext, Dictionary<string, string>, IResult> handler) =>
                app.MapMethods("/auth/" + pattern, new[] { method }, (RequestDelegate)(async ctx =>
                {
                    var (fields, files) = await ReadForm(ctx.Request);
                    IResult result;
                    lock (store.Gate) result = handler(ctx, fields);
                    await result.ExecuteAsync(ctx);
                }));

            IResult TokenError(string error, string description, Dictionary<string, object> more = null)
            {
                var body = new Dictionary<string, object> { ["error"] = error, ["error_description"] = description };
                foreach (var pair in more ?? new Dictionary<string, object>()) body[pair.Key] = pair.Value;
                Print($"[auth] token refused: {error} ({description})");
                return JsonResult(body, 400);
            }

            IResult Token(Account account)
            {
                var token = store.IssueToken(account);
                Print($"[auth] token issued to {account.Email}");
                return JsonResult(new { access_token = token, expires_in = ExpiresIn, token_type = "Bearer", scope = "api openid profile" });
            }

            string ConfirmLink(HttpRequest request, Account a) =>
                $"{Origin(request)}/auth/api/confirm?email={Uri.EscapeDataString(a.Email)}&token={a.ConfirmToken}";

            // The discovery document lists only the endpoints the client uses. It leaves out
            // fields that OpenID Connect Discovery requires of a provider, such as jwks_uri,
            // response_types_supported and subject_types_supported.
            On("GET", ".well-known/openid-configuration", (ctx, f) =>
            {
                var auth = Origin(ctx.Request) + "/auth";
                return JsonResult(new
                {
                    issuer = auth, token_endpoint = auth + "/connect/token", revocation_endpoint = auth + "/connect/revocation",
                    userinfo_endpoint = auth + "/connect/userinfo", grant_types_supported = new[] { "password", "external" },
                    scopes_supported = new[] { "api", "openid", "profile" }
                });
            });

            On("POST", "connect/token", (ctx, f) =>
            {
                f.TryGetValue("grant_type", out var grant);
                if (grant == "password")
                {
                    f.TryGetValue("username", out var email);
                    f.TryGetValue("password", out var password);
                    var account = store.AccountByEmail(email);
                    if (account == null || account.Password == null || account.Password != password)
                        return TokenError("invalid_grant", "Invalid username or password");
                    if (!account.Confirmed)
                        return TokenError("invalid_grant", "Email not confirmed");
                    return Token(account);
                }
                if (grant == "external")
                {
                    f.TryGetValue("provider", out var provider);
                    f.TryGetValue("external_token", out var external);
                    var parts = (external ?? "").Split(':', 3);
                    if (parts.Length != 3 || parts[0] != "ext" || !string.Equals(parts[1], provider, StringComparison.OrdinalIgnoreCase) || !parts[2].Contains('@'))
                        return TokenError("invalid_grant", "Unknown external token");
                    var email = parts[2].Trim();
                    var account = store.AccountByEmail(email);
                    if (account == null)
                    {
                        var names = email.Split('@')[0].Split('.', 2);
                        account = store.CreateAccount(email, Capital(names[0]), names.Length > 1 ? Capital(names[1]) : "", null, provider, null);
                        Print($"[auth] account {email} created through {provider}");
                    }
                    else if (!string.Equals(account.Provider, provider, StringComparison.OrdinalIgnoreCase))
                        return TokenError("invalid_grant", "User already exists with another provider",
                            new Dictionary<string, object> { ["Code"] = "UserAlreadyExistWithAnotherProvider", ["Provider"] = account.Provider ?? "Login" });
                    return Token(account);
                }
                return TokenError("unsupported_grant_type", $"Grant type '{grant}' is not supported");
            });

            On("POST", "connect/revocation", (ctx, f) =>
            {
                if (f.TryGetValue("token", out var token) && store.Tokens.Remove(token))
                    Print("[auth] token revoked");
                return Results.Ok();
            });

            IResult UserInfo(HttpContext ctx, Dictionary<string, string> f)
            {
                var account = store.AccountByToken(Bearer(ctx.Request));
                // A refused token gets a JSON body but no WWW-Authenticate header. A standard
                // OAuth 2.0 bearer-token resource sends that header when it refuses a token.
                if (account == null) return JsonResult(new { error = "invalid_token" }, 401);
                var upper = store.Uppers.FirstOrDefault(u => u.Sub == account.Sub);
                return JsonResult(new Dictionary<string, object>
                {
                    ["sub"] = account.Sub, ["name"] = account.Email, ["firstname"] = account.FirstName, ["lastname"] = account.LastName,
                    ["avatarURL"] = upper?.AvatarUid == null ? null : $"{Origin(ctx.Request)}/auth/api/avatar/{account.Sub}",
                    ["language"] = account.Culture, ["admin.enjoy"] = false, ["enrolled.beta.program"] = false
                });
            }
            On("GET", "connect/userinfo", UserInfo);
            On("POST", "connect/userinfo", UserInfo);

            On("PUT", "api/create", (ctx, f) =>
            {
                f.TryGetValue("email", out var email);
                f.TryGetValue("password", out var password);
                var errors = new List<object>();
                if (string.IsNullOrWhiteSpace(email) || !email.Contains('@'))
                    errors.Add(new { Code = "InvalidEmail", Description = "The e-mail is not valid" });
                else if (store.AccountByEmail(email) != null)
                    errors.Add(new { Code = "DuplicateEmail", Description = "The e-mail is already taken" });
                if (string.IsNullOrEmpty(password) || password.Length < 6)
                    errors.Add(new { Code = "PasswordTooShort", Description = "Passwords must be at least 6 characters" });
                if (errors.Count > 0)
                    return JsonResult(new { Success = false, Errors = errors });

                var account = store.CreateAccount(email, f.GetValueOrDefault("firstname"), f.GetValueOrDefault("lastname"), password, null, f.GetValueOrDefault("culture"));
                Print($"[auth] account {account.Email} created; confirmation link: {ConfirmLink(ctx.Request, account)}");
                return JsonResult(new { Success = true, Errors = new object[0] });
            });

            On("PUT", "api/is-registered", (ctx, f) =>
            {
                var account = store.AccountByEmail(f.GetValueOrDefault("email"));
                if (account == null) return JsonResult(new { IsRegistered = false });
                var upper = store.Uppers.FirstOrDefault(u => u.Sub == account.Sub);
                var avatar = upper?.AvatarUid == null ? null : store.Media.GetValueOrDefault(upper.AvatarUid);
                return JsonResult(new
                {
                    IsRegistered = true, DisplayName = account.DisplayName, Avatar = avatar?.Uid, AvatarContentType = avatar?.ContentType,
                    ProviderKind = account.Provider
                });
            });

            On("PUT", "api/confirmed", (ctx, f) => JsonResult(store.AccountByEmail(f.GetValueOrDefault("email"))?.Confirmed == true));

            On("PUT", "api/resend-confirmation", (ctx, f) =>
            {
                var account = store.AccountByEmail(f.GetValueOrDefault("email"));
                if (account == null || account.Confirmed) return JsonResult(false);
                Print($"[auth] confirmation link for {account.Email}: {ConfirmLink(ctx.Request, account)}");
                return JsonResult(true);
            });

            On("GET", "api/confirm", (ctx, f) =>
            {
                var account = store.AccountByEmail(ctx.Request.Query["email"]);
                if (account == null || account.ConfirmToken != ctx.Request.Query["token"])
                    return Results.Text("This confirmation link is not valid.", "text/plain", null, 404);
                account.Confirmed = true;
                Print($"[auth] e-mail {account.Email} confirmed");
                return Results.Text($"The e-mail {account.Email} is confirmed.", "text/plain");
            });

            IResult MediaBytes(string uid) =>
                uid != null && store.Media.TryGetValue(uid, out var media)
                    ? Results.Bytes(media.Bytes, media.ContentType)
                    : Results.Text("No avatar", "text/plain", null, 404);

            On("GET", "api/avatar/{sub}", (ctx, f) =>
                MediaBytes(store.Uppers.FirstOrDefault(u => u.Sub == (string)ctx.Request.RouteValues["sub"])?.AvatarUid));

            On("GET", "api/avatar-file/{id}/{contentType}", (ctx, f) => MediaBytes((string)ctx.Request.RouteValues["id"]));

            On("GET", "api/infos", (ctx, f) =>
            {
                var account = store.AccountByToken(Bearer(ctx.Request));
                if (account == null) return Results.Text("Invalid or missing bearer token", "text/plain", null, 401);
                account.SpeechToken ??= "speech-" + Store.NewKey();
                return JsonResult(new { Version = "1.0.0", BingSpeechAPIToken = account.SpeechToken });
            });
        }

        static string Capital(string text) =>
            string.IsNullOrEmpty(text) ? "" : char.ToUpperInvariant(text[0]) + text.Substring(1);
    }
}
