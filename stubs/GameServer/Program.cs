// Stand-in for the game's server (game-api.example) and web feeds (updates, notices, news, banners, blog .example):
// ASP.NET Core minimal app on 127.0.0.1; the engine stand-in sends each .example URL here (path, query, X-Original-Host).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Triangle.GameServer
{
    public static class Server
    {
        public static void Main(string[] args)
        {
            string url = Environment.GetEnvironmentVariable("TRIANGLE_SERVER_URLS") ?? "http://127.0.0.1:5080";
            for (int i = 0; i < args.Length; i++)
                if (args[i].StartsWith("--urls")) url = args[i].Length > 6 ? args[i].Substring(7) : args[++i];
            WebApplication app = Build(url);
            app.Start();
            Console.WriteLine("[GameServer] Listening on " + url);
            app.WaitForShutdown();
        }

        static IResult Json(JsonNode node, int status = 200) { return Results.Text(node.ToJsonString(), "application/json", Encoding.UTF8, status); }
        static IResult Error(int status, string message) { return Json(new JsonObject { ["error"] = message }, status); }
        static IResult Rss(XDocument doc) { return Results.Text(doc.ToString(), "application/rss+xml", Encoding.UTF8); }

        static async Task<string> Body(HttpRequest r)
        {
            using (StreamReader reader = new StreamReader(r.Body)) return await reader.ReadToEndAsync();
        }

        // Forms (WWWForm) are read from the body whatever its content type.
        static async Task<Dictionary<string, string>> Form(HttpRequest r)
        {
            return QueryHelpers.ParseQuery(await Body(r)).ToDictionary(kv => kv.Key, kv => kv.Value.ToString());
        }

        public static WebApplication Build(string url, string version = null)
        {
            version = version ?? Environment.GetEnvironmentVariable("TRIANGLE_SERVER_VERSION") ?? "3.0.1";
            string data = Path.Combine(AppContext.BaseDirectory, "Data");
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            WebApplication app = builder.Build();
            Store s = new Store(data);
            SemaphoreSlim gate = new SemaphoreSlim(1);
            app.Use(async (ctx, next) => { await gate.WaitAsync(); try { await next(); } finally { gate.Release(); } });
            app.Use((ctx, next) => { ctx.Request.Path = ctx.Request.Path.Value.Replace("//", "/-/"); return next(); });   // an unregistered device's empty id
            app.UseHttpMethodOverride();   // the client's PUT is a POST with X-HTTP-Method-Override: PUT
            app.UseRouting();

            IResult Auth(string id, string token, out User u, bool login = false)
            {
                if (!s.Users.TryGetValue(id ?? "", out u)) return Error(404, "Device not found.");
                if (u.Token != token) return Error(401, "Invalid token.");
                return u.Disabled && !login ? Error(403, "Account disabled.") : null;
            }
            IResult Sold(User u, string error) { return error == null ? Json(s.Profile(u)) : Error(400, error); }

            app.MapGet("/{release}/{channel}/status.json", () => Json(new JsonObject { ["version"] = new JsonObject { ["android"] = version } }));

            // Accounts
            app.MapPost("/api/devices", async (HttpRequest r) => Json(s.Profile(s.Register(await Form(r)))));
            app.MapGet("/api/devices/{id}", (string id, string token) => Auth(id, token, out User u, true) ?? Json(s.Profile(u)));
            app.MapPut("/api/devices/{id}", async (HttpRequest r, string id, string token) =>
            {
                string body = await Body(r);
                IResult e = Auth(id, token, out User u);
                if (e != null) return e;
                s.Update(u, JsonNode.Parse(body).AsObject());
                return Json(s.Profile(u));
            });
            app.MapGet("/api/devices/{id}/password", (string id, string token) =>
            {
                IResult e = Auth(id, token, out User u);
                if (e != null) return e;
                u.Password = Random.Shared.Next(100000, 1000000).ToString();
                return Json(new JsonObject { ["accountNo"] = u.AccountNo, ["password"] = u.Password });
            });
            app.MapPost("/api/devices/{id}/transfer", async (HttpRequest r) =>
            {
                Dictionary<string, string> f = await Form(r);
                User u = s.Transfer(f.GetValueOrDefault("accountNo"), f.GetValueOrDefault("password"));
                return u == null ? Error(400, "Wrong account number or password.") : Json(s.Profile(u));
            });
            app.MapPost("/api/devices/{id}/achievement", async (HttpRequest r, string id, string token) =>
            {
                Dictionary<string, string> f = await Form(r);
                IResult e = Auth(id, token, out User u);
                if (e != null) return e;
                if (f.GetValueOrDefault("action") != "achievement_scores") return Error(400, "Unknown action.");
                s.SetScores(u, JsonNode.Parse(f["value"]));
                return Json(s.Profile(u));
            });
            app.MapGet("/api/achievements", () => Results.Text(File.ReadAllText(Path.Combine(data, "achievements.json")), "application/json", Encoding.UTF8));

            // Leaderboards
            app.MapGet("/api/leaderboard/top/{period}/{n:int}", (string period, int n) => Json(s.Top(period, n)));
            app.MapGet("/api/leaderboard/{id}/nearby/{period}/{n:int}", (string id, string period, int n) =>
                s.Users.ContainsKey(id) ? Json(s.Nearby(id, period, n)) : Error(404, "Device not found."));
            app.MapGet("/api/leaderboard/{id}/rank/{period}", (string id, string period) =>
                s.Users.TryGetValue(id, out User u) ? Json(s.Self(u, period)) : Error(404, "Device not found."));

            // Themes and components on sale, purchases with trianglePoint, hit charts
            app.MapGet("/api/themes", () => Json(s.Themes));
            app.MapPost("/api/theme_components/{componentId}", async (HttpRequest r, string componentId) =>
            {
                Dictionary<string, string> f = await Form(r);
                IResult e = Auth(f.GetValueOrDefault("deviceId"), f.GetValueOrDefault("token"), out User u);
                if (e != null) return e;
                if (!s.Components.TryGetValue(componentId, out JsonObject c)) return Error(404, "Component not found.");
                return Sold(u, s.Buy(u, new List<string> { componentId }, (int)c["cost"], (int)c["currency"]));
            });
            app.MapGet("/api/theme_components/{kind}/rank/{period}", (string kind, string period) =>
                Json(s.Chart(kind == "audio" ? new[] { 3, 4 } : new[] { 0, 1, 2 }, period)));

            // WordPress-style feeds from Data/Feeds/<category>.xml (?tag= keeps the items of that <category>) and their images
            app.MapGet("/category/{category}/feed", (string category, string tag) =>
            {
                string file = Path.Combine(data, "Feeds", category + ".xml");
                if (!File.Exists(file)) return Error(404, "Not found.");
                XDocument doc = XDocument.Load(file);
                if (!string.IsNullOrEmpty(tag)) doc.Descendants("item").Where(i => !i.Elements("category").Any(c => c.Value == tag)).Remove();
                return Rss(doc);
            });
            app.MapGet("/wp-content/uploads/{name}", (string name) =>
            {
                string file = Path.Combine(data, "Images", name);
                return File.Exists(file) ? Results.Bytes(File.ReadAllBytes(file), "image/" + Path.GetExtension(name).TrimStart('.').Replace("jpg", "jpeg")) : Error(404, "Not found.");
            });
            // A post's own feed (<link>feed/?withoutcomments=1): the item whose link is that path on the original host.
            app.MapGet("/{**post}", (HttpRequest r) =>
            {
                string path = r.Path.Value.TrimEnd('/'), host = r.Headers["X-Original-Host"];
                if (!path.EndsWith("/feed")) return Error(404, "Not found.");
                path = path.Substring(0, path.Length - 4);
                foreach (string file in Directory.GetFiles(Path.Combine(data, "Feeds"), "*.xml"))
                {
                    XDocument doc = XDocument.Load(file);
                    List<XElement> items = doc.Descendants("item").ToList();
                    XElement post = items.FirstOrDefault(i => Uri.TryCreate((string)i.Element("link"), UriKind.Absolute, out Uri u)
                        && u.AbsolutePath == path && (string.IsNullOrEmpty(host) || u.Host == host));
                    if (post == null) continue;
                    items.Where(i => i != post || r.Query["withoutcomments"] != "1").Remove();
                    return Rss(doc);
                }
                return Error(404, "Not found.");
            });
            return app;
        }
    }
}
