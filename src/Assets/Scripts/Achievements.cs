/*
 * Keeps the list of achievement models fetched from the server and their statuses, in one instance
 * created on first use and reached through static methods. Request fills the list from the
 * overview and then lays the stored statuses over it. Sync either downloads those statuses and
 * lays them over the list, or uploads every model's current status. Refresh promotes an Enabled
 * trial to Accomplished once the scorekeeper's point for its type reaches the target, and with
 * force it also uploads points and statuses. The find and completion methods read the list as it
 * stands, so they see nothing until Request has succeeded.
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
    public class Achievements
    {
        static Achievements _instance;
        List<Achievement> _models = new List<Achievement>();
        /// <summary>
        /// Code-to-status map filled by a download; on upload each model's status is written into
        /// it, so it can also hold codes from earlier downloads.
        /// </summary>
        JSONClass _statuses = new JSONClass();

        public static Achievements Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Achievements();
                }
                return _instance;
            }
        }

        public static Achievement Find(string code)
        {
            return Instance._models.Find(m => m.Code == code);
        }

        public static Achievement Find(Trial.Type type, Trial.Status status)
        {
            // The matching trial with the lowest Order, or null when none matches.
            return Instance._models.Where(m => m.Type == type && m.Status == status).OrderBy(m => m.Order).FirstOrDefault();
        }

        public static List<Achievement> FindAll(Trial.Status status)
        {
            return Instance._models.FindAll(m => m.Status == status);
        }

        // Percentage of completion: of a mode's trials as a fraction (shown with "P1"),
        // of a type's (All: of every trial) in percent (shown with "0" and "%").
        public static float GetPoC(Mode mode)
        {
            return GetPoC(Instance._models.FindAll(m => m.Mode == mode));
        }

        public static float GetPoC(Trial.Type type)
        {
            return 100f * GetPoC(Instance._models.FindAll(m => type == Trial.Type.All || m.Type == type));
        }

        static float GetPoC(List<Achievement> models)
        {
            // Share of trials not Enabled, and 0 for an empty list: 4 trials with 1 Enabled give 3
            // / 4 = 0.75, which the type overload turns into 75.
            return models.Count == 0 ? 0f : (float)models.Count(m => m.Status != Trial.Status.Enabled) / models.Count;
        }

        // A trial whose point reached its target is accomplished; force also stores the points and the statuses.
        public void Refresh(bool force)
        {
            foreach (Achievement model in _models)
            {
                if (model.Status == Trial.Status.Enabled && Scorekeeper.GetPoint(model.Type) >= model.TargetValue)
                {
                    model.Status = Trial.Status.Accomplished;
                }
            }

            if (force)
            {
                Scorekeeper.Sync(SyncDirection.UploadOnly);
                Sync(SyncDirection.UploadOnly);
            }
        }

        void Overwrite()
        {
            foreach (Achievement model in _models)
            {
                // Codes absent from the stored statuses keep the status they already had.
                if (_statuses[model.Code] != null)
                {
                    model.Status = (Trial.Status)_statuses[model.Code].AsInt;
                }
            }
            // Statuses read back may be Enabled for trials whose targets are already reached, so
            // they are checked again, without uploading.
            Refresh(false);
        }

        public static void Request()
        {
            WebRequest request = WebRequest.Create(WebRequest.Method.GET, WebRequest.Type.Achievement_Overview);
            request.onSucceed += () =>
            {
                JSONArray array = JSON.Parse(request.response).AsArray;
                // The list is rebuilt from scratch: each model is set Enabled before its JSON is
                // applied, and Overwrite then lays the stored statuses over it.
                Instance._models.Clear();
                for (int i = 0; i < array.Count; i++)
                {
                    Achievement model = new Achievement();
                    model.Status = Trial.Status.Enabled;
                    model.FromJsonOverwrite(array[i]);
                    Instance._models.Add(model);
                }
                Instance.Overwrite();
                Debug.LogFormat("[Achievements] Requested. ({0})", array.Count);
            };
            request.onError += () => Debug.Log("[Achievements] Request Error.");
            WebClient.Send(request);
        }

        public static void Sync(SyncDirection direction)
        {
            WebRequest request = null;
            switch (direction)
            {
                case SyncDirection.UploadOnly:
                    request = WebRequest.Create(WebRequest.Method.POST, WebRequest.Type.Achievement_Statuses);
                    foreach (Achievement model in Instance._models)
                    {
                        Instance._statuses.Add(model.Code, new JSONData((int)model.Status));
                    }
                    request.json = Instance._statuses.ToString();
                    break;

                case SyncDirection.DownloadOnly:
                    request = WebRequest.Create(WebRequest.Method.GET, WebRequest.Type.Achievement_Statuses);
                    request.onSucceed += () =>
                    {
                        // A response that is not a JSON object leaves an empty map, so Overwrite
                        // changes no status.
                        Instance._statuses = JSON.Parse(request.response) as JSONClass ?? new JSONClass();
                        Instance.Overwrite();
                    };
                    break;
            }

            request.onSucceed += () => Debug.LogFormat("[Achievements] Synchronized. ({0})", direction);
            request.onError += () => Debug.LogFormat("[Achievements] Synchronize Error. ({0})", direction);
            WebClient.Send(request);
        }
    }
}
