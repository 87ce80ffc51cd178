// Stand-in for the school's Magister server and the OpenID Connect sign-in server: the start-up.
// One process serves, by the request's Host header: the sign-in server (accounts.<domain>), the portal
// (<domain>, host-meta), the school's API (<school host>) and the to-do calendar service.
// Settings: --port N (default 5080) or --urls, --data PATH (default data.json beside the program),
// --token-lifetime SECONDS (access token lifetime, default 3600).
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Magister.StubServer
{
    public static class Program
    {
        public static int AccessTokenSeconds = 3600;

        // One request at a time: requests read and change the in-memory data.
        public static readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);

        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            var cfg = builder.Configuration;
            int port = int.TryParse(cfg["port"], out var p) ? p : 5080;
            if (string.IsNullOrEmpty(cfg["urls"])) builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            if (int.TryParse(cfg["token-lifetime"], out var tl)) AccessTokenSeconds = tl;
            var dataPath = cfg["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            Db.Load(dataPath);

            var app = builder.Build();
            Build(app);
            var school = Db.School;
            Console.WriteLine($"Magister stand-in server: data {dataPath}");
            Console.WriteLine($"  sign-in {Auth.Issuer}, portal {Db.S(school["domain"])}, school {Db.S(school["host"])}");
            Console.WriteLine("  users: " + string.Join(", ", Db.All("personen").Where(x => x["_login"] != null)
                .Select(x => $"{Db.S(x["_login"]["gebruikersnaam"])}/{Db.S(x["_login"]["wachtwoord"])} ({Db.S(x["_rol"])})")));
            app.Run();
        }

        /// <summary>Maps every host's endpoints on the app (also used by tests hosting it in-process).</summary>
        public static void Build(WebApplication app)
        {
            app.Use(async (ctx, next) =>
            {
                await Gate.WaitAsync();
                try { await next(); }
                finally { Gate.Release(); }
            });

            var school = Db.School;
            string domain = Db.S(school["domain"]);
            var accountsHosts = new[] { "accounts." + domain }.Concat(((JsonArray)school["accountsAliassen"] ?? new JsonArray()).Select(Db.S)).ToArray();
            Auth.Map(app, accountsHosts);

            var portal = app.MapGroup("").RequireHost(domain);
            portal.MapGet("/.well-known/host-meta.json", (HttpContext ctx) =>
            {
                string rel = ctx.Request.Query["rel"];
                var links = new JsonArray();
                if (string.IsNullOrEmpty(rel) || rel == "magister-api")
                    links.Add(new JsonObject { ["rel"] = "magister-api", ["href"] = "https://" + Db.S(school["host"]) + "/api" });
                return Auth.Json(new JsonObject { ["links"] = links });
            });
            portal.MapGet("/api/schools", (HttpContext ctx) => SchoolApi.Scholen(ctx));

            var calendar = app.MapGroup("").RequireHost(Db.S(school["calendarHost"]));
            calendar.MapGet("/api/to-do", (HttpContext ctx) => Auth.User(ctx) == null
                ? SchoolApi.Unauthorized(ctx)
                : Auth.Json(new JsonObject { ["IsMagisterToDoEnabled"] = Db.B(school["toDo"]) }));

            SchoolApi.Map(app, Db.S(school["host"]));
            Docent.Map(app, Db.S(school["host"]));
            DocentAgenda.Map(app, Db.S(school["host"]));
            DocentPersonen.Map(app, Db.S(school["host"]));
            DocentToetsen.Map(app, Db.S(school["host"]));

            app.MapFallback((HttpContext ctx) => Auth.Json(new JsonObject
            {
                ["Message"] = "Niet gevonden",
                ["Omschrijving"] = $"Geen endpoint voor host '{ctx.Request.Host.Host}' en pad '{ctx.Request.Path}'"
            }, 404));
        }
    }
}
