/*
 * Tracks which boosters are held, with one count per booster type, and mirrors the counts with the
 * server. Fill sets a type's count to one and Deplete sets it to zero, so locally a booster is
 * either held or not. Exists is true only for a count above zero. Sync posts every entry, zeros
 * included, or replaces the local map with the server's.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Oblarel.Triangle.Models;
using Oblarel.Triangle.Net;

namespace Oblarel.Triangle
{
    public static class Toolbox
    {
        static Dictionary<Booster.Type, int> _quantities = new Dictionary<Booster.Type, int>();

        public static bool Exists(Booster.Type type)
        {
            int quantity;
            // A missing type reads as absent without adding an entry; a downloaded count of 3 also
            // counts as present.
            return _quantities.TryGetValue(type, out quantity) && quantity > 0;
        }

        public static void Fill(Booster.Type type)
        {
            _quantities[type] = 1;
        }

        public static void Deplete(Booster.Type type)
        {
            _quantities[type] = 0;
        }

        public static void Sync(SyncDirection direction)
        {
            WebRequest request = null;
            switch (direction)
            {
                case SyncDirection.UploadOnly:
                    request = WebRequest.Create(WebRequest.Method.POST, WebRequest.Type.Toolbox);
                    JSONArray boosters = new JSONArray();
                    foreach (KeyValuePair<Booster.Type, int> pair in _quantities)
                    {
                        JSONClass booster = new JSONClass();
                        booster.Add("_type", new JSONData((int)pair.Key));
                        booster.Add("quantity", new JSONData(pair.Value));
                        boosters.Add(booster);
                    }
                    request.json = boosters.ToString();
                    break;

                case SyncDirection.DownloadOnly:
                    request = WebRequest.Create(WebRequest.Method.GET, WebRequest.Type.Toolbox);
                    request.onSucceed += () =>
                    {
                        // The map is cleared before the empty check, so an empty reply leaves no
                        // boosters.
                        _quantities.Clear();
                        if (string.IsNullOrEmpty(request.response)) return;
                        JSONArray array = JSON.Parse(request.response).AsArray;
                        for (int i = 0; i < array.Count; i++)
                        {
                            // A later entry of the same type overwrites an earlier one.
                            _quantities[(Booster.Type)array[i]["_type"].AsInt] = array[i]["quantity"].AsInt;
                        }
                    };
                    break;
            }

            request.onSucceed += () => Debug.LogFormat("[Toolbox] Synchronized. ({0})", direction);
            request.onError += () => Debug.LogFormat("[Toolbox] Synchronize Error. ({0})", direction);
            WebClient.Send(request);
        }
    }
}
