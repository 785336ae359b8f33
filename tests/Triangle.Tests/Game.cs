using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityPlayer;
using Triangle.GameServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Triangle.Tests
{
    // Starts the game as the player host does, each time on its own PlayerPrefs file,
    // and the game server stand-in in-process where a job needs it.
    public static class Game
    {
        private static WebApplication _server;

        public static void Start(string prefs = null)
        {
            // A new file per start, so no run sees another's prefs.
            var path = Path.Combine(Path.GetTempPath(), "triangle-tests", Guid.NewGuid() + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, prefs ?? "{}");
            // Player.Load finds the file through this variable, and the tests read it back through
            // it too.
            Environment.SetEnvironmentVariable("TRIANGLE_PREFS", path);
            Player.Load();
        }

        // A fresh server (empty store) on a free port of this machine, where the game's .example hosts now go.
        public static void StartServer(string version = null)
        {
            // Stops the previous server so the stores never mix.
            _server?.StopAsync().Wait();
            // Port 0 lets the system pick a free port. The listener is stopped to free it before
            // the server binds it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = Server.Build(url, version);
            _server.StartAsync().Wait();
            // Set only once the server is up, so the game never reaches a dead address.
            Environment.SetEnvironmentVariable("TRIANGLE_SERVER", url);
        }

        // A new player's first start, as far as the hub: language, title, registration, name.
        public static void ToHub(string name = "Alice")
        {
            // A fresh server each time, so every test starts on an empty store.
            StartServer();
            Start();
            Do("tap Languages/English");
            Do("wait 8");
            Do("tap Title/Hitbox");
            Do("wait 3");
            Do("type InputBox/Viewport/Window/Content/Body/InputField " + name);
            Do("tap InputBox/Viewport/Window/Content/Options/Affirmative");
            Do("wait 5");
        }

        // A returning player's start on the given prefs: the title, then a tap to start; what it shows then.
        public static string Resume(string prefs)
        {
            Start(prefs);
            Do("wait 8");
            Do("tap Title/Hitbox");
            Do("wait 5");
            return Do("show");
        }

        // What a run gives on a device whose language (culture) is the given one, e.g. one changed since the game saved.
        public static string InCulture(string name, Func<string> run)
        {
            // Restored in finally, even when the run throws.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(name);
            try { return run(); }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        // A command; the test fails if the game threw during it.
        public static string Do(string command)
        {
            var output = Player.Execute(command);
            // Fails the test on any exception the game recorded.
            Assert.Empty(Engine.Exceptions);
            return output;
        }
    }
}
