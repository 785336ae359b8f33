/*
 * Keeps a point count per trial type and mirrors it with the server. GetPoint reads zero for a
 * type never set, SetPoint overwrites, and GainPoint adds to the current value. Sync uploads all
 * counts as one array, or downloads the server's set and replaces the local one.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Oblarel.Triangle.Models;
using Oblarel.Triangle.Net;

namespace Oblarel.Triangle
{
    public static class Scorekeeper
    {
        static Dictionary<Trial.Type, int> _points = new Dictionary<Trial.Type, int>();

        public static int GetPoint(Trial.Type type)
        {
            int point;
            // TryGetValue leaves point at 0 for a missing type, so unset types read as zero and no
            // entry is added.
            _points.TryGetValue(type, out point);
            return point;
        }

        public static void SetPoint(Trial.Type type, int value)
        {
            _points[type] = value;
        }

        /// <summary>
        /// From no entry, GainPoint(t) stores 1 and GainPoint(t, 5) then makes it 6; a negative
        /// amount subtracts.
        /// </summary>
        public static void GainPoint(Trial.Type type, int amount = 1)
        {
            SetPoint(type, GetPoint(type) + amount);
        }

        public static void Sync(SyncDirection direction)
        {
            WebRequest request = null;
            switch (direction)
            {
                case SyncDirection.UploadOnly:
                    request = WebRequest.Create(WebRequest.Method.POST, WebRequest.Type.Achievement_Scores);
                    JSONArray scores = new JSONArray();
                    foreach (KeyValuePair<Trial.Type, int> pair in _points)
                    {
                        JSONClass score = new JSONClass();
                        // The type goes out as its number under "_type", e.g. Time_Prestige as 1.
                        score.Add("_type", new JSONData((int)pair.Key));
                        score.Add("value", new JSONData(pair.Value));
                        scores.Add(score);
                    }
                    request.json = scores.ToString();
                    break;

                case SyncDirection.DownloadOnly:
                    request = WebRequest.Create(WebRequest.Method.GET, WebRequest.Type.Achievement_Scores);
                    request.onSucceed += () =>
                    {
                        // Unlike the upload's bare array, the reply is read as an object holding a
                        // "scores" array, each entry parsed by Score.
                        JSONArray array = JSON.Parse(request.response)["scores"].AsArray;
                        _points.Clear();
                        for (int i = 0; i < array.Count; i++)
                        {
                            Score score = new Score();
                            score.FromJsonOverwrite(array[i]);
                            _points[score.type] = score.value;
                        }
                    };
                    break;
            }

            request.onSucceed += () => Debug.LogFormat("[Scorekeeper] Synchronized. ({0})", direction);
            request.onError += () => Debug.LogFormat("[Scorekeeper] Synchronize Error. ({0})", direction);
            WebClient.Send(request);
        }
    }
}
