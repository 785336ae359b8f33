using System;
using System.IO;
using UnityEngine;
using UnityPlayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Triangle.Tests
{
    // Starts the game as the player host does, each time on its own PlayerPrefs file.
    public static class Game
    {
        public static void Start(string prefs = null)
        {
            var path = Path.Combine(Path.GetTempPath(), "triangle-tests", Guid.NewGuid() + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, prefs ?? "{}");
            Environment.SetEnvironmentVariable("TRIANGLE_PREFS", path);
            Player.Load();
        }

        public static string Do(string command)
        {
            return Player.Execute(command);
        }
    }
}
