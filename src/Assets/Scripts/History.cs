/*
 * Keeps one record per level code in a cache and mirrors that cache with the server. Find builds a
 * missing record on demand from the level's LevelDb entry, so LevelDb must be loaded first, and
 * the record's class follows the level's mode. Sync either posts every cached record as one JSON
 * array or fetches the server's array and replaces the cache with it.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Oblarel.Triangle.Gameplay;
using Oblarel.Triangle.Models;
using Oblarel.Triangle.Net;

namespace Oblarel.Triangle
{
    public static class History
    {
        static Dictionary<string, BaseRecord> _records = new Dictionary<string, BaseRecord>();

        public static BaseRecord Find(string code)
        {
            BaseRecord record;
            if (!_records.TryGetValue(code, out record))
            {
                // An unknown code gives a null level here, and the Mode read below then throws.
                BaseLevel level = LevelDb.Find(code);
                switch (level.Mode)
                {
                    case Mode.Time: record = new TimeRecord(); break;
                    case Mode.Puzzle: record = new PuzzleRecord(); break;
                    default: record = new BaseRecord(); break;
                }
                record.Code = code;
                // Only the first level of its mode and difficulty starts unlocked: of levels with
                // Order 1, 2 and 3, only the one with Order 1 gets true.
                record.IsUnlocked = LevelDb.FindAll(level.Mode, level.Difficulty)[0] == level;
                _records.Add(code, record);
            }
            return record;
        }

        public static void Sync(SyncDirection direction)
        {
            WebRequest request = null;
            switch (direction)
            {
                case SyncDirection.UploadOnly:
                    request = WebRequest.Create(WebRequest.Method.POST, WebRequest.Type.History);
                    JSONArray records = new JSONArray();
                    foreach (BaseRecord record in _records.Values)
                    {
                        records.Add(record.ToJsonObject());
                    }
                    request.json = records.ToString();
                    break;

                case SyncDirection.DownloadOnly:
                    request = WebRequest.Create(WebRequest.Method.GET, WebRequest.Type.History);
                    request.onSucceed += () =>
                    {
                        // The cache is emptied before the empty-reply check, so an empty reply
                        // leaves no records and later Find calls rebuild defaults.
                        _records.Clear();
                        if (string.IsNullOrEmpty(request.response)) return;
                        JSONArray array = JSON.Parse(request.response).AsArray;
                        for (int i = 0; i < array.Count; i++)
                        {
                            JSONNode node = array[i];
                            // The kind is taken from the fields: a "step" key means a puzzle
                            // record, otherwise a "score" key a time record, otherwise a base
                            // record.
                            BaseRecord record = node["step"] != null ? new PuzzleRecord() : node["score"] != null ? new TimeRecord() : new BaseRecord();
                            record.FromJsonOverwrite(node);
                            _records[record.Code] = record;
                        }
                    };
                    break;
            }

            // This is added after the download handler, so the log follows the cache update.
            request.onSucceed += () => Debug.LogFormat("[History] Synchronized. ({0})", direction);
            request.onError += () => Debug.LogFormat("[History] Synchronize Error. ({0})", direction);
            WebClient.Send(request);
        }
    }
}
