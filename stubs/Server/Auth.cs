// Stand-in for the OpenID Connect sign-in server (accounts.<domain>) of the school's Magister login:
// discovery, JWKS, authorize with a login form (code flow + PKCE S256), token (authorization_code,
// rotating refresh_token), userinfo, revocation, introspection and end-session. Tokens are RS256 JWTs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Primitives;

namespace Magister.StubServer
{
    public static class Auth
    {
        static readonly RSA Key = RSA.Create(2048);
        public static readonly System.Text.Json.JsonSerializerOptions JsonOpts = new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly string Kid = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();

        class CodeInfo { public int Pid; public string ClientId, RedirectUri, Challenge, Nonce, Scope; public DateTime Exp; public DateTime AuthTime; }
        class RefreshInfo { public int Pid; public string ClientId, Scope; public DateTime Exp; public DateTime AuthTime; public bool Used, Revoked; }

        static readonly Dictionary<string, CodeInfo> Codes = new Dictionary<string, CodeInfo>();
        static readonly Dictionary<string, RefreshInfo> Refresh = new Dictionary<string, RefreshInfo>();

        public static string Issuer => "https://accounts." + Db.S(Db.School["domain"]);
        static JsonObject Oidc => (JsonObject)Db.Root["oidc"];

        // ---------- JWT ----------
        static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        static byte[] UnB64(string s)
        {
            s = s.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        }
        static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public static string Jwt(JsonObject payload, string typ = "JWT")
        {
            var header = new JsonObject { ["alg"] = "RS256", ["kid"] = Kid, ["typ"] = typ };
            var input = B64(Encoding.UTF8.GetBytes(header.ToJsonString(JsonOpts))) + "." + B64(Encoding.UTF8.GetBytes(payload.ToJsonString(JsonOpts)));
            var sig = Key.SignData(Encoding.ASCII.GetBytes(input), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return input + "." + B64(sig);
        }

        /// <summary>Payload of a valid (signature, issuer, expiry) JWT, else null.</summary>
        public static JsonObject Validate(string jwt)
        {
            try
            {
                var parts = jwt?.Split('.');
                if (parts == null || parts.Length != 3) return null;
                if (!Key.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), UnB64(parts[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)) return null;
                var p = JsonNode.Parse(UnB64(parts[1])) as JsonObject;
                if (p == null || Db.S(p["iss"]) != Issuer) return null;
                // Only the signature, iss and exp are checked here; a standard JWT validator also
                // rejects a token used before its nbf time and one whose aud does not match.
                if (p["exp"] == null || p["exp"].GetValue<long>() <= Now) return null;
                return p;
            }
            catch { return null; }
        }

        /// <summary>The person behind a valid access token in the Authorization header, else null.</summary>
        public static JsonObject User(HttpContext ctx)
        {
            string h = ctx.Request.Headers.Authorization;
            if (h == null || !h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
            var p = Validate(h.Substring(7).Trim());
            if (p == null || Db.S(p["token_use"]) != "access") return null;
            return Db.All("personen").FirstOrDefault(x => Db.S(x["UuId"]) == Db.S(p["sub"]));
        }

        static JsonObject Claims(JsonObject p, string scope)
        {
            var sc = (scope ?? "").Split(' ');
            var c = new JsonObject { ["sub"] = Db.S(p["UuId"]) };
            c["preferred_username"] = Db.S(p["_login"]["gebruikersnaam"]);
            c["tid"] = Db.S(Db.School["tenantId"]);
            c["tenant_name"] = Db.S(Db.School["naam"]);
            if (sc.Contains("profile"))
            {
                c["name"] = Db.Naam(p);
                c["given_name"] = Db.S(p["Roepnaam"]);
                if (!string.IsNullOrEmpty(Db.S(p["Tussenvoegsel"]))) c["middle_name"] = Db.S(p["Tussenvoegsel"]);
                c["family_name"] = Db.S(p["Achternaam"]);
            }
            if (sc.Contains("email"))
            {
                c["email"] = Db.S(p["_login"]["email"]);
                c["email_verified"] = true;
            }
            return c;
        }

        static (string access, string id) MakeTokens(JsonObject p, string clientId, string scope, string nonce, DateTime authTime)
        {
            long now = Now;
            var at = Claims(p, scope);
            at["iss"] = Issuer; at["aud"] = "magister.zen"; at["client_id"] = clientId; at["scope"] = scope;
            at["iat"] = now; at["nbf"] = now; at["exp"] = now + Program.AccessTokenSeconds;
            at["auth_time"] = new DateTimeOffset(authTime).ToUnixTimeSeconds(); at["jti"] = Guid.NewGuid().ToString("N"); at["token_use"] = "access";
            string access = Jwt(at, "at+jwt");
            if (!(scope ?? "").Split(' ').Contains("openid")) return (access, null);
            var it = Claims(p, scope);
            it["iss"] = Issuer; it["aud"] = clientId; it["iat"] = now; it["nbf"] = now; it["exp"] = now + 3600;
            it["auth_time"] = new DateTimeOffset(authTime).ToUnixTimeSeconds();
            if (!string.IsNullOrEmpty(nonce)) it["nonce"] = nonce;
            var h = SHA256.HashData(Encoding.ASCII.GetBytes(access));
            it["at_hash"] = B64(h.Take(16).ToArray());
            it["token_use"] = "id";
            return (access, Jwt(it));
        }

        static IResult TokenResponse(JsonObject p, string clientId, string scope, string nonce, DateTime authTime)
        {
            var (access, id) = MakeTokens(p, clientId, scope, nonce, authTime);
            var r = new JsonObject { ["access_token"] = access, ["token_type"] = "Bearer", ["expires_in"] = Program.AccessTokenSeconds, ["scope"] = scope };
            if (id != null) r["id_token"] = id;
            if ((scope ?? "").Split(' ').Contains("offline_access"))
            {
                var rt = B64(RandomNumberGenerator.GetBytes(32));
                Refresh[rt] = new RefreshInfo { Pid = Db.I(p["Id"]), ClientId = clientId, Scope = scope, Exp = DateTime.UtcNow.AddDays(30), AuthTime = authTime };
                r["refresh_token"] = rt;
            }
            return Json(r, 200, true);
        }

        public static IResult Json(JsonNode n, int status = 200, bool noStore = false) => new JsonResult(n, status, noStore);
        static IResult OAuthError(string error, string desc, int status = 400) =>
            Json(new JsonObject { ["error"] = error, ["error_description"] = desc }, status, true);

        static JsonObject Client(string id) =>
            ((JsonArray)Oidc["clients"]).OfType<JsonObject>().FirstOrDefault(c => Db.S(c["client_id"]) == id);

        // ---------- endpoints ----------
        public static void Map(IEndpointRouteBuilder app, string[] hosts)
        {
            var g = app.MapGroup("").RequireHost(hosts);

            g.MapGet("/.well-known/openid-configuration", () => Json(new JsonObject
            {
                ["issuer"] = Issuer,
                ["jwks_uri"] = Issuer + "/.well-known/openid-configuration/jwks",
                ["authorization_endpoint"] = Issuer + "/connect/authorize",
                ["token_endpoint"] = Issuer + "/connect/token",
                ["userinfo_endpoint"] = Issuer + "/connect/userinfo",
                ["end_session_endpoint"] = Issuer + "/connect/endsession",
                ["revocation_endpoint"] = Issuer + "/connect/revocation",
                ["introspection_endpoint"] = Issuer + "/connect/introspect",
                ["scopes_supported"] = new JsonArray("openid", "profile", "email", "offline_access", "magister.zen", "calendar.to-do.user"),
                ["claims_supported"] = new JsonArray("sub", "preferred_username", "tid", "tenant_name", "name", "given_name", "middle_name", "family_name", "email", "email_verified"),
                ["grant_types_supported"] = new JsonArray("authorization_code", "refresh_token"),
                ["response_types_supported"] = new JsonArray("code"),
                ["response_modes_supported"] = new JsonArray("query"),
                ["subject_types_supported"] = new JsonArray("public"),
                ["id_token_signing_alg_values_supported"] = new JsonArray("RS256"),
                ["code_challenge_methods_supported"] = new JsonArray("S256"),
                ["token_endpoint_auth_methods_supported"] = new JsonArray("none", "client_secret_post", "client_secret_basic"),
                ["request_parameter_supported"] = false
            }));

            g.MapGet("/.well-known/openid-configuration/jwks", () =>
            {
                var prm = Key.ExportParameters(false);
                return Json(new JsonObject
                {
                    ["keys"] = new JsonArray(new JsonObject
                    {
                        ["kty"] = "RSA", ["use"] = "sig", ["alg"] = "RS256", ["kid"] = Kid, ["n"] = B64(prm.Modulus), ["e"] = B64(prm.Exponent)
                    })
                });
            });

            g.MapGet("/connect/authorize", (HttpContext ctx) => Authorize(ctx, ToDict(ctx.Request.Query), false));
            g.MapPost("/connect/authorize", async (HttpContext ctx) =>
            {
                var form = await ctx.Request.ReadFormAsync();
                return Authorize(ctx, ToDict(form), true);
            });

            g.MapPost("/connect/token", async (HttpContext ctx) =>
            {
                if (!ctx.Request.HasFormContentType) return OAuthError("invalid_request", "form body expected");
                var f = ToDict(await ctx.Request.ReadFormAsync());
                string clientId = Get(f, "client_id") ?? BasicClient(ctx);
                var client = Client(clientId);
                if (client == null) return OAuthError("invalid_client", "unknown client");
                switch (Get(f, "grant_type"))
                {
                    case "authorization_code":
                        {
                            var code = Get(f, "code");
                            if (code == null || !Codes.TryGetValue(code, out var ci)) return OAuthError("invalid_grant", "unknown or used code");
                            Codes.Remove(code);
                            if (ci.Exp < DateTime.UtcNow) return OAuthError("invalid_grant", "code expired");
                            if (ci.ClientId != clientId) return OAuthError("invalid_grant", "code issued to another client");
                            if (ci.RedirectUri != Get(f, "redirect_uri")) return OAuthError("invalid_grant", "redirect_uri mismatch");
                            var verifier = Get(f, "code_verifier");
                            if (string.IsNullOrEmpty(verifier)) return OAuthError("invalid_request", "code_verifier missing");
                            if (B64(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) != ci.Challenge) return OAuthError("invalid_grant", "code_verifier does not match code_challenge");
                            return TokenResponse(Db.Persoon(ci.Pid), clientId, ci.Scope, ci.Nonce, ci.AuthTime);
                        }
                    case "refresh_token":
                        {
                            var rt = Get(f, "refresh_token");
                            if (rt == null || !Refresh.TryGetValue(rt, out var ri)) return OAuthError("invalid_grant", "unknown refresh token");
                            if (ri.Used) return OAuthError("invalid_grant", "refresh token already used");
                            if (ri.Revoked) return OAuthError("invalid_grant", "refresh token revoked");
                            if (ri.Exp < DateTime.UtcNow) return OAuthError("invalid_grant", "refresh token expired");
                            if (ri.ClientId != clientId) return OAuthError("invalid_grant", "refresh token issued to another client");
                            // a narrower scope may be asked; scopes never granted are left out (not an error: the app sends its configured scopes)
                            var scope = ri.Scope;
                            var asked = Get(f, "scope");
                            if (!string.IsNullOrEmpty(asked))
                            {
                                var granted = ri.Scope.Split(' ');
                                scope = string.Join(" ", asked.Split(' ', StringSplitOptions.RemoveEmptyEntries).Union(new[] { "offline_access" }).Where(granted.Contains));
                            }
                            ri.Used = true;
                            return TokenResponse(Db.Persoon(ri.Pid), clientId, scope, null, ri.AuthTime);
                        }
                    default:
                        return OAuthError("unsupported_grant_type", "grant_type must be authorization_code or refresh_token");
                }
            });

            IResult UserInfo(HttpContext ctx)
            {
                string h = ctx.Request.Headers.Authorization;
                var p = h != null && h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? Validate(h.Substring(7).Trim()) : null;
                var user = p == null || Db.S(p["token_use"]) != "access" ? null : Db.All("personen").FirstOrDefault(x => Db.S(x["UuId"]) == Db.S(p["sub"]));
                if (user == null)
                {
                    ctx.Response.Headers.WWWAuthenticate = "Bearer error=\"invalid_token\"";
                    return Results.StatusCode(401);
                }
                return Json(Claims(user, Db.S(p["scope"])));
            }
            g.MapGet("/connect/userinfo", UserInfo);
            g.MapPost("/connect/userinfo", UserInfo);

            g.MapPost("/connect/revocation", async (HttpContext ctx) =>
            {
                if (!ctx.Request.HasFormContentType) return OAuthError("invalid_request", "form body expected");
                var f = ToDict(await ctx.Request.ReadFormAsync());
                var clientId = Get(f, "client_id") ?? BasicClient(ctx);
                if (Client(clientId) == null) return OAuthError("invalid_client", "unknown client");
                var t = Get(f, "token");
                if (t == null) return OAuthError("invalid_request", "token missing");
                if (Refresh.TryGetValue(t, out var ri) && ri.ClientId == clientId) ri.Revoked = true;
                return Results.Ok();
            });

            g.MapPost("/connect/introspect", async (HttpContext ctx) =>
            {
                var f = ToDict(await ctx.Request.ReadFormAsync());
                var t = Get(f, "token") ?? "";
                if (Refresh.TryGetValue(t, out var ri))
                    return Json(new JsonObject { ["active"] = !ri.Used && !ri.Revoked && ri.Exp > DateTime.UtcNow, ["client_id"] = ri.ClientId, ["scope"] = ri.Scope, ["token_type"] = "refresh_token" });
                var p = Validate(t);
                if (p == null) return Json(new JsonObject { ["active"] = false });
                p["active"] = true;
                return Json(p);
            });

            g.MapGet("/connect/endsession", (HttpContext ctx) =>
            {
                string back = ctx.Request.Query["post_logout_redirect_uri"];
                if (!string.IsNullOrEmpty(back)) return Results.Redirect(back + (string.IsNullOrEmpty(ctx.Request.Query["state"]) ? "" : "?state=" + Uri.EscapeDataString(ctx.Request.Query["state"])));
                return Results.Content(Page("Uitgelogd", "<p>U bent uitgelogd.</p>"), "text/html; charset=utf-8");
            });

            g.MapGet("/profile", (HttpContext ctx) =>
                Results.Content(Page("Profiel", $"<p>Profiel van gebruiker {WebUtility.HtmlEncode(ctx.Request.Query["user"])} bij {WebUtility.HtmlEncode(Db.S(Db.School["naam"]))}.</p>"), "text/html; charset=utf-8"));
        }

        static IResult Authorize(HttpContext ctx, Dictionary<string, string> q, bool posted)
        {
            var client = Client(Get(q, "client_id"));
            if (client == null) return Html(400, "Fout", "<p>Onbekende client_id.</p>");
            var redirect = Get(q, "redirect_uri");
            if (redirect == null || !((JsonArray)client["redirect_uris"]).Any(u => Db.S(u) == redirect))
                return Html(400, "Fout", "<p>Ongeldige redirect_uri.</p>");
            string state = Get(q, "state");
            IResult Back(string query)
            {
                var url = redirect + (redirect.Contains('?') ? "&" : "?") + query + (state != null ? "&state=" + Uri.EscapeDataString(state) : "");
                return Results.Redirect(url);
            }
            if (Get(q, "response_type") != "code") return Back("error=unsupported_response_type");
            if (string.IsNullOrEmpty(Get(q, "code_challenge")) || Get(q, "code_challenge_method") != "S256")
                return Back("error=invalid_request&error_description=" + Uri.EscapeDataString("PKCE with code_challenge_method=S256 is required"));
            var scope = Get(q, "scope") ?? "openid";
            var allowed = ((JsonArray)client["scopes"]).Select(Db.S).ToList();
            var bad = scope.Split(' ', StringSplitOptions.RemoveEmptyEntries).Where(s => !allowed.Contains(s)).ToList();
            if (bad.Count > 0) return Back("error=invalid_scope&error_description=" + Uri.EscapeDataString(string.Join(" ", bad)));
            if (Get(q, "prompt") == "none") return Back("error=login_required");

            string fout = null;
            if (posted)
            {
                if (Get(q, "action") == "annuleren") return Back("error=access_denied");
                var user = Get(q, "username") ?? "";
                var pw = Get(q, "password") ?? "";
                var p = Db.All("personen").FirstOrDefault(x => x["_login"] != null
                    && string.Equals(Db.S(x["_login"]["gebruikersnaam"]), user.Trim(), StringComparison.OrdinalIgnoreCase)
                    && Db.S(x["_login"]["wachtwoord"]) == pw);
                if (p != null)
                {
                    var code = B64(RandomNumberGenerator.GetBytes(24));
                    Codes[code] = new CodeInfo
                    {
                        Pid = Db.I(p["Id"]), ClientId = Db.S(client["client_id"]), RedirectUri = redirect, Challenge = Get(q, "code_challenge"),
                        Nonce = Get(q, "nonce"), Scope = scope, Exp = DateTime.UtcNow.AddMinutes(5), AuthTime = DateTime.UtcNow
                    };
                    return Back("code=" + Uri.EscapeDataString(code));
                }
                fout = "Onbekende gebruikersnaam of wachtwoord.";
            }

            var sb = new StringBuilder();
            sb.Append("<p>Inloggen bij ").Append(WebUtility.HtmlEncode(Db.S(Db.School["naam"]))).Append("</p>\n");
            if (fout != null) sb.Append("<p class=\"fout\">").Append(fout).Append("</p>\n");
            sb.Append("<form method=\"post\" action=\"/connect/authorize\">\n");
            foreach (var kv in q.Where(k => k.Key is not ("username" or "password" or "action")))
                sb.Append($"<input type=\"hidden\" name=\"{WebUtility.HtmlEncode(kv.Key)}\" value=\"{WebUtility.HtmlEncode(kv.Value)}\">\n");
            var hint = Get(q, "username") ?? Get(q, "login_hint") ?? "";
            sb.Append($"<label for=\"username\">Gebruikersnaam</label> <input type=\"text\" id=\"username\" name=\"username\" value=\"{WebUtility.HtmlEncode(hint)}\">\n");
            sb.Append("<label for=\"password\">Wachtwoord</label> <input type=\"password\" id=\"password\" name=\"password\">\n");
            sb.Append("<button type=\"submit\" name=\"action\" value=\"inloggen\">Inloggen</button>\n");
            sb.Append("<button type=\"submit\" name=\"action\" value=\"annuleren\">Annuleren</button>\n</form>");
            return Html(200, "Inloggen", sb.ToString());
        }

        static IResult Html(int status, string title, string body) =>
            Results.Content(Page(title, body), "text/html; charset=utf-8", Encoding.UTF8, status);

        static string Page(string title, string body) =>
            $"<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>{title}</title></head>\n<body>\n<h1>{title}</h1>\n{body}\n</body></html>\n";

        static Dictionary<string, string> ToDict(IEnumerable<KeyValuePair<string, StringValues>> src) =>
            src.ToDictionary(k => k.Key, k => (string)k.Value, StringComparer.Ordinal);
        static string Get(Dictionary<string, string> d, string k) => d.TryGetValue(k, out var v) && !string.IsNullOrEmpty(v) ? v : null;

        static string BasicClient(HttpContext ctx)
        {
            string h = ctx.Request.Headers.Authorization;
            if (h == null || !h.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
            try { return Uri.UnescapeDataString(Encoding.UTF8.GetString(Convert.FromBase64String(h.Substring(6))).Split(':')[0]); }
            catch { return null; }
        }
    }

    /// <summary>Writes a JsonNode as is (no naming policy), optionally with Cache-Control: no-store.</summary>
    public class JsonResult : IResult
    {
        readonly JsonNode node; readonly int status; readonly bool noStore;
        public JsonResult(JsonNode node, int status, bool noStore) { this.node = node; this.status = status; this.noStore = noStore; }
        public Task ExecuteAsync(HttpContext ctx)
        {
            ctx.Response.StatusCode = status;
            if (noStore) { ctx.Response.Headers.CacheControl = "no-store"; ctx.Response.Headers.Pragma = "no-cache"; }
            var bytes = Encoding.UTF8.GetBytes(node?.ToJsonString(Auth.JsonOpts) ?? "null");
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength = bytes.Length;
            return ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length);
        }
    }
}
