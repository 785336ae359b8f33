/*
 * Holds a player's nickname, stamina, stamina cap and last update time in one lazily created
 * component, and makes stamina grow with real time. Initialize must run before the component's
 * Start, because Start subscribes to the Timer it creates, and every event method reads the
 * dictionary it allocates. Validate turns the seconds since LastUpdateTime into whole stamina
 * points and rearms the Timer, whose Elapsed handler calls Validate again; resuming the app does
 * the same. Sync moves the state as JSON through a WebRequest of type PII, and listeners learn the
 * outcome from per-type UnityEvents.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using SimpleJSON;
using B2Engine;
using Oblarel.Triangle.Net;
using Oblarel.Triangle.Common.UI;

namespace Oblarel.Triangle
{
    public class PII : MonoBehaviour
    {
        public enum EventType
        {
            Upload_Success,
            Upload_Error,
            Download_Success,
            Download_Error,
            Validate,
        };

        /// <summary>
        /// Created only in Initialize; until then every event method fails on a null dictionary.
        /// </summary>
        Dictionary<EventType, UnityEvent> _events;

        #region Singleton
        static PII _instance = null;

        #region Events
        /// <summary>
        /// Creates the UnityEvent for a type on first use and stores it, so later listeners for
        /// that type join the same event.
        /// </summary>
        public static void AddEventListener(EventType type, UnityAction listener)
        {
            UnityEvent thisEvent = null;

            if (Instance._events.TryGetValue(type, out thisEvent))
            {
                thisEvent.AddListener(listener);
            }
            else
            {
                thisEvent = new UnityEvent();
                thisEvent.AddListener(listener);
                Instance._events.Add(type, thisEvent);
            }
        }

        public static void RemoveEventListener(EventType type, UnityAction listener)
        {
            UnityEvent thisEvent = null;

            if (Instance._events.TryGetValue(type, out thisEvent))
            {
                thisEvent.RemoveListener(listener);
            }
        }

        /// <summary>
        /// Clears the whole map, so later AddEventListener calls start new UnityEvents for each
        /// type.
        /// </summary>
        public static void RemoveAllEventListeners()
        {
            Instance._events.Clear();
        }

        /// <summary>
        /// A type with no listener ever added is ignored.
        /// </summary>
        public static void TriggerEvent(EventType type)
        {
            UnityEvent thisEvent = null;

            if (Instance._events.TryGetValue(type, out thisEvent))
            {
                thisEvent.Invoke();
            }
        }
        #endregion
        #region Getter
        /// <summary>
        /// First access builds a new GameObject holding this component; its fields stay unset until
        /// Initialize runs.
        /// </summary>
        public static PII Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("PII (Singleton)");
                    _instance = go.AddComponent<PII>();
                }
                return _instance;
            }
        }
        #region forwards
        [SerializeField]
        private string _nickname;
        public static string Nickname { get { return Instance._nickname; } set { Instance._nickname = value; } }

        [SerializeField]
        private int _stamina;
        [SerializeField]
        private int _maxStamina;

        public static int Stamina
        {
            get
            {
                return Instance._stamina;
            }
            // Capped at MaxStamina but not floored, and the cap is read at assignment time, so
            // raising or lowering MaxStamina later does not change the stored value; every set
            // fires the Validate event, not the Validate method.
            set
            {
                Instance._stamina = Mathf.Min(value, MaxStamina);
                TriggerEvent(EventType.Validate);
            }
        }

        public static int MaxStamina { get { return Instance._maxStamina; } set { Instance._maxStamina = value; } }

        Timer _recovery;
        public static Timer Recovery { get { return Instance._recovery; } }

        DateTime _lastUpdateTime;
        public static DateTime LastUpdateTime { get { return Instance._lastUpdateTime; } set { Instance._lastUpdateTime = value; } }
        #endregion
        #endregion

        void OnApplicationPause(bool pause)
        {
            // pause is false when the app resumes, so time spent in the background is counted
            // toward recovery.
            if (!pause)
            {
                Validate();
            }
        }

        void OnDestroy()
        {
        }

        public static void Initialize()
        {
            Instance._events = new Dictionary<EventType, UnityEvent>();

            Instance._nickname = null;
            // Stamina and its cap start at -1 until FromJsonOverwrite loads real values.
            Instance._stamina = -1;
            Instance._maxStamina = -1;

            Instance._recovery = Timer.Create(Instance.gameObject);
        }

        void Start()
        {
            // Stamina recovery..
            _recovery.Elapsed += (sender, e) =>
            {
                // Validate rearms the Timer, so each elapse schedules the next one while stamina
                // is below the cap.
                Validate();
            };
        }

        public static void Validate()
        {
            // Try to start recovery timer
            if (LastUpdateTime == default(DateTime)) return;

            DateTime now = DateTime.Now;

            // One stamina point per 600 seconds.
            double recoveryInterval = 600d;
            double lost = now.Subtract(LastUpdateTime).TotalSeconds;

            // For example, 200 seconds since the last update sets the timer to fire in 400.
            if (lost < recoveryInterval)
            {
                // The stamina still recovering, just continue the timer to the next interval..
                Recovery.Interval = (float)(recoveryInterval - lost);
            }
            else
            {
                // For example, 1500 seconds lost gives floor(1500 / 600) = 2 points, and
                // LastUpdateTime moves to now minus 300 (1500 % 600), so the partial interval
                // carries over to the next check.
                Stamina += Mathf.FloorToInt((float)(lost / recoveryInterval));

                Recovery.Interval = (float)recoveryInterval;
                LastUpdateTime = DateTime.Now.AddSeconds(-(lost % recoveryInterval));
            }

            // At or above the cap the timer stops, so it no longer calls Validate until something
            // restarts it.
            if (Stamina < MaxStamina)
            {
                Recovery.Start();
            }
            else
            {
                Recovery.Stop();
            }

            // Fires after any event the Stamina setter raised above, so one Validate can notify
            // listeners twice.
            TriggerEvent(EventType.Validate);
        }

        public JSONNode ToJsonObject()
        {
            JSONClass json = new JSONClass();
            {
                json.Add("nickname", new JSONData(this._nickname));
                json.Add("stamina", new JSONData(this._stamina));
                json.Add("maxStamina", new JSONData(this._maxStamina));
                // Using the invariant culture on both ToString and Parse keeps the stored text
                // independent of the device locale; that format keeps whole seconds only.
                json.Add("lastUpdateTime", new JSONData(this._lastUpdateTime.ToString(CultureInfo.InvariantCulture)));
            }

            return json;
        }

        public string ToJson()
        {
            return this.ToJsonObject().ToString();
        }

        public void FromJsonOverwrite(string json)
        {
            this.FromJsonOverwrite(JSON.Parse(json));
        }

        /// <summary>
        /// Overwrites all four fields and then calls Validate, so time elapsed since the loaded
        /// LastUpdateTime is turned into stamina at once.
        /// </summary>
        public void FromJsonOverwrite(JSONNode node)
        {
            this._nickname = node["nickname"].Value;
            this._stamina = node["stamina"].AsInt;
            this._maxStamina = node["maxStamina"].AsInt;
            // Without a stored time the clock starts from now, so no offline recovery is granted.
            if (node["lastUpdateTime"] == null)
            {
                this._lastUpdateTime = System.DateTime.Now;
            }
            else
            {
                this._lastUpdateTime = System.DateTime.Parse(node["lastUpdateTime"].Value, CultureInfo.InvariantCulture);
            }

            Validate();
        }

        #endregion
        #region UIViews
        /// <summary>
        /// Localization keys are the parameter's string form followed by a fixed suffix; confirming
        /// opens RefillDialog for the same parameter.
        /// </summary>
        public static void NotEnough(Parameter parameter)
        {
            PopupBox popupBox = PopupBox.Create();
            popupBox.transform.SetParent(Program.GetCanvas().transform, false);
            popupBox.type = PopupBox.Type.Confirm;
            popupBox.SetSubject(Localization.Get(parameter + ".NotEnough.Subject"));
            popupBox.SetMessage(Localization.Get(parameter + ".NotEnough.Message"));
            popupBox.confirm.onClick.AddListener(() =>
            {
                RefillDialog(parameter);
            });
        }

        public static void RefillDialog(Parameter parameter)
        {
            PopupBox popupBox = PopupBox.Create();
            popupBox.transform.SetParent(Program.GetCanvas().transform, false);
            popupBox.type = PopupBox.Type.Polar;
            popupBox.SetSubject(Localization.Get(parameter + ".Refill.Subject"));
            popupBox.SetMessage(Localization.Get(parameter + ".Refill.Message"));
            popupBox.confirm.onClick.AddListener(() =>
            {
                // A refill costs 1 Crystal; when the balance is short, Bank shows its own shortage
                // dialog and nothing else happens.
                Currency currency = Currency.Crystal;
                int cost = 1;

                if (Bank.GetBalance(currency) < cost)
                {
                    Bank.NotEnough(Currency.Crystal);
                }
                else
                {
                    // Declared null first so the lambda can refer to itself and unsubscribe after
                    // it runs once.
                    UnityAction onUploadSucceed = null;
                    onUploadSucceed = () =>
                    {
                        // Stamina is refilled only after the Bank upload reports success, and the
                        // PII state is uploaded after that.
                        Stamina = PII.MaxStamina;
                        Sync(SyncDirection.UploadOnly);
                        Bank.RemoveEventListener(Bank.EventType.Upload_Success, onUploadSucceed);
                    };
                    // The listener is registered before Withdraw and Bank.Sync, so an upload
                    // success reported during that Sync is not missed.
                    Bank.AddEventListener(Bank.EventType.Upload_Success, onUploadSucceed);
                    Bank.Withdraw(currency, cost);
                    Bank.Sync(SyncDirection.UploadOnly);
                }
            });
        }
        #endregion
        #region Network
        /// <summary>
        /// Inspector context-menu entries that trigger a sync by hand.
        /// </summary>
        [ContextMenu("Sync_UploadOnly")]
        public void Sync_UploadOnly()
        {
            Sync(SyncDirection.UploadOnly);
        }

        [ContextMenu("Sync_DownloadOnly")]
        public void Sync_DownloadOnly()
        {
            Sync(SyncDirection.DownloadOnly);
        }

        public static void Sync(SyncDirection direction)
        {
            WebRequest request = null;
            switch (direction)
            {
                case SyncDirection.UploadOnly:
                    request = WebRequest.Create(WebRequest.Method.POST, WebRequest.Type.PII);
                    // The snapshot is taken now, so changes made after Sync is called are not part
                    // of this upload.
                    request.json = Instance.ToJson();

                    request.onSucceed += () =>
                    {
                        Debug.Log("[PII] Synchronized. (UploadOnly)");

                        PII.TriggerEvent(EventType.Upload_Success);
                    };

                    request.onError += () =>
                    {
                        Debug.Log("[PII] Synchronize Error. (UploadOnly)");

                        PII.TriggerEvent(EventType.Upload_Error);
                    };

                    break;

                case SyncDirection.DownloadOnly:
                    request = WebRequest.Create(WebRequest.Method.GET, WebRequest.Type.PII);

                    request.onSucceed += () =>
                    {
                        Debug.Log("[PII] Synchronized. (DownloadOnly)");

                        // The PII GET reads a PlayerPrefs string that is empty when nothing was
                        // ever uploaded, so a first run loads the bundled default_pii resource
                        // instead.
                        if (string.IsNullOrEmpty(request.response))
                        {
                            request.response = Resources.Load<TextAsset>("Data/Json/default_pii").text;
                        }
                        Instance.FromJsonOverwrite(JSON.Parse(request.response));

                        PII.TriggerEvent(EventType.Download_Success);
                        // FromJsonOverwrite has already raised Validate through its Validate call,
                        // so listeners hear it again after Download_Success.
                        PII.TriggerEvent(EventType.Validate);
                    };

                    request.onError += () =>
                    {
                        Debug.Log("[PII] Synchronize Error. (DownloadOnly)");

                        PII.TriggerEvent(EventType.Download_Error);
                    };

                    break;
            }

            // Both branches attach their callbacks before the request is handed to WebClient.
            WebClient.Send(request);
        }

        #endregion
    }
}
