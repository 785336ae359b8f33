/*
 * Holds the level list in memory. It is filled from a JSON array downloaded from the server or,
 * when the reply is empty, from a bundled default resource. Find looks a level up by its code.
 * FindAll returns the levels of one mode and difficulty, sorted by Order, and History relies on
 * both.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;
using Oblarel.Triangle.Gameplay;
using Oblarel.Triangle.Models;
using Oblarel.Triangle.Net;

namespace Oblarel.Triangle
{
    public static class LevelDb
    {
        static List<BaseLevel> _levels = new List<BaseLevel>();

        public static BaseLevel Find(string code)
        {
            // Returns null when no level has the code; with duplicate codes, the first in list
            // order wins.
            return _levels.Find(m => m.Code == code);
        }

        public static List<BaseLevel> FindAll(Mode mode, Difficulty difficulty)
        {
            return _levels.Where(m => m.Mode == mode && m.Difficulty == difficulty).OrderBy(m => m.Order).ToList();
        }

        public static void FromJsonOverwrite(string json)
        {
            JSONArray array = JSON.Parse(json).AsArray;
            _levels = new List<BaseLevel>();
            for (int i = 0; i < array.Count; i++)
            {
                // Only the Puzzle mode gets the PuzzleLevel subclass; every other mode is a
                // BaseLevel.
                BaseLevel level = (Mode)array[i]["mode"].AsInt == Mode.Puzzle ? new PuzzleLevel() : new BaseLevel();
                level.FromJsonOverwrite(array[i]);
                _levels.Add(level);
            }
        }

        public static void Sync(SyncDirection direction)
        {
            WebRequest request = null;
            switch (direction)
            {
                case SyncDirection.DownloadOnly:
                    request = WebRequest.Create(WebRequest.Method.GET, WebRequest.Type.Level_Database);
                    request.onSucceed += () =>
                    {
                        if (string.IsNullOrEmpty(request.response))
                        {
                            // An empty reply falls back to the bundled default database, written
                            // into response so the parse below reads it.
                            request.response = Resources.Load<TextAsset>("Data/Json/default_leveldb").text;
                        }
                        FromJsonOverwrite(request.response);
                    };
                    break;
            }

            request.onSucceed += () => Debug.LogFormat("[LevelDb] Synchronized. ({0})", direction);
            request.onError += () => Debug.LogFormat("[LevelDb] Synchronize Error. ({0})", direction);
            WebClient.Send(request);
        }
    }
}
