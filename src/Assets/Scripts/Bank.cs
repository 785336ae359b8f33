/*
 * Keeps the player's currency balances in a lazily created singleton component and lets other code
 * subscribe to bank events. Balances live in a dictionary that Initialize fills with TrianglePoint
 * and Crystal at zero, and the static GetBalance, SetBalance, Deposit and Withdraw helpers all
 * reach it through Instance. Sync either sends the balances to the server as JSON with a PUT, or
 * fetches them with a GET and overwrites the local values. It then fires the matching success or
 * error event, followed by Validate on success. NotEnough and RedirectDialog chain two popups that
 * can send the player to the home site.
 */
using System.Collections.Generic;
using SimpleJSON;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using B2Engine;

using Oblarel.Triangle.Common.UI;
using Oblarel.Triangle.Net;

namespace Oblarel.Triangle
{
    public class Bank : MonoBehaviour
    {
        public enum EventType
        {
            Upload_Success,
            Upload_Error,
            Download_Success,
            Download_Error,
            Validate
        }

        /// <summary>
        /// One UnityEvent per event type, created on first subscription by AddEventListener; a type
        /// nobody has subscribed to has no entry.
        /// </summary>
        Dictionary<EventType, UnityEvent> _events;
        /// <summary>
        /// Empty after Awake. GetBalance, Deposit, Withdraw and ToJsonObject throw
        /// KeyNotFoundException for a currency with no entry, so Initialize (or SetBalance, which
        /// adds entries) must run first.
        /// </summary>
        Dictionary<Currency, int> _balances;
        static Bank _instance;

        /// <summary>
        /// Creates the event for a type on first use, so listeners can be added before that type is
        /// ever triggered.
        /// </summary>
        public static void AddEventListener(EventType type, UnityAction listener)
        {
            UnityEvent unityEvent = null;
            if (!Instance._events.TryGetValue(type, out unityEvent))
            {
                unityEvent = new UnityEvent();
                unityEvent.AddListener(listener);

                Instance._events.Add(type, unityEvent);
            } else
            {
                unityEvent.AddListener(listener);
            }
        }

        /// <summary>
        /// Does nothing if no listener was ever added for the type.
        /// </summary>
        public static void RemoveEventListener(EventType type, UnityAction listener)
        {
            UnityEvent unityEvent = null;
            bool found = Instance._events.TryGetValue(type, out unityEvent);
            if (found)
            {
                unityEvent.RemoveListener(listener);
            }
        }

        /// <summary>
        /// Raising a type that has no registered event is a silent no-op.
        /// </summary>
        public static void TriggerEvent(EventType type)
        {
            UnityEvent unityEvent = null;
            bool found = Instance._events.TryGetValue(type, out unityEvent);
            if (found)
            {
                unityEvent.Invoke();
            }
        }

        public static int GetBalance(Currency currency)
        {
            return Instance._balances[currency];
        }

        public static void SetBalance(Currency currency, int value)
        {
            Instance._balances[currency] = value;
        }

        /// <summary>
        /// The logged balance is computed before the update, e.g. a balance of 50 with a deposit of
        /// 20 logs 70.
        /// </summary>
        public static void Deposit(Currency currency, int amount)
        {
            Debug.LogFormat("[Bank] Deposit {0} {1}. (Balance: {2})", amount, currency, GetBalance(currency) + amount);

            Instance._balances[currency] += amount;
        }

        /// <summary>
        /// No lower bound is applied, so the balance can go below zero; checking affordability is
        /// left to the caller.
        /// </summary>
        public static void Withdraw(Currency currency, int amount)
        {
            Debug.LogFormat("[Bank] Withdraw {0} {1}. (Balance: {2})", amount, currency, GetBalance(currency) - amount);
            Instance._balances[currency] -= amount;
        }

        /// <summary>
        /// Only TrianglePoint is reset; Crystal keeps its value.
        /// </summary>
        public static void Bankrupt()
        {
            SetBalance(Currency.TrianglePoint, 0);
        }

        /// <summary>
        /// Creates a GameObject with a Bank component the first time it is read. Unity runs Awake
        /// inside AddComponent, so both dictionaries exist before the instance is returned.
        /// </summary>
        public static Bank Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject singleton = new GameObject("Bank (Singleton)");
                    _instance = singleton.AddComponent<Bank>();
                }

                return _instance;
            }
        }

        void Awake()
        {
            _events = new Dictionary<EventType, UnityEvent>();
            _balances = new Dictionary<Currency, int>();
        }

        /// <summary>
        /// Replaces the balance dictionary rather than clearing it, so any balances set earlier are
        /// discarded and both currencies start at 0.
        /// </summary>
        public static void Initialize()
        {
            Bank bank = Instance;
            Dictionary<Currency,int> balances = new Dictionary<Currency, int>();
            balances.Add(Currency.TrianglePoint, 0);
            balances.Add(Currency.Crystal, 0);
            bank._balances = balances;
        }

        public static void Validate()
        {
            TriggerEvent(EventType.Validate);
        }

        /// <summary>
        /// Serializes both balances under the keys trianglePoint and crystal, the same keys
        /// FromJsonOverwrite reads back.
        /// </summary>
        public JSONNode ToJsonObject()
        {
            var json = new JSONClass();
            json.Add("trianglePoint", new JSONData(_balances[Currency.TrianglePoint]));
            json.Add("crystal", new JSONData(_balances[Currency.Crystal]));
            return json;
        }
        
        public string ToJson()
        {
            return ToJsonObject().ToString();
        }
        public void FromJsonOverwrite(string json)
        {
            var node = JSON.Parse(json);
            FromJsonOverwrite(node);
        }
        /// <summary>
        /// Writes through the indexer, so it works even before Initialize and adds the two entries
        /// if they are absent.
        /// </summary>
        public void FromJsonOverwrite(JSONNode node)
        {
            _balances[Currency.TrianglePoint] = node["trianglePoint"].AsInt;
            _balances[Currency.Crystal] = node["crystal"].AsInt;
        }

        /// <summary>
        /// The localization keys are built from the currency's enum name, e.g. Crystal gives
        /// Crystal.NotEnough.Subject. Confirming opens RedirectDialog.
        /// </summary>
        public static void NotEnough(Currency currency)
        {
            PopupBox popupBox = PopupBox.Create();
            popupBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceOverlay).transform, false);
            popupBox.type = PopupBox.Type.Confirm;
            popupBox.SetSubject(Localization.Get(string.Format("{0}.NotEnough.Subject", currency)));
            popupBox.SetMessage(Localization.Get(string.Format("{0}.NotEnough.Message", currency)));
            popupBox.confirm.onClick.AddListener(RedirectDialog);
        }

        /// <summary>
        /// On confirm, the AutoRedirect preference is saved as Premium before
        /// Program.Redirect(Site.Home) is called, so the value is already stored when the redirect
        /// runs.
        /// </summary>
        public static void RedirectDialog()
        {
            PopupBox popupBox = PopupBox.Create();
            popupBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceOverlay).transform, false);
            popupBox.type = PopupBox.Type.Polar;
            popupBox.SetSubject(Localization.Get("Rundown.Redirect.Subject"));
            popupBox.SetMessage(string.Format(Localization.Get("Rundown.Redirect.Message"), Localization.Get("Home.Premium")));
            popupBox.confirm.onClick.AddListener(
                delegate
                {
                    PlayerPrefs.SetString("AutoRedirect", "Premium");
                    Program.Redirect(Site.Home);
                }
            );
        }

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

        /// <summary>
        /// Builds one request for the given direction, attaches direction-specific handlers first
        /// and shared UI handlers after, then sends it. Handlers added with += run in subscription
        /// order, so on an error the Upload_Error or Download_Error event fires before the retry
        /// popup is created.
        /// </summary>
        public static void Sync(SyncDirection direction)
        {
            Canvas canvas = Program.GetCanvas(RenderMode.ScreenSpaceCamera);
            LoadingBox loadingBox = null;

            WebRequest request = null;

            switch (direction)
            {
                case SyncDirection.UploadOnly:
                    request = WebRequest.Create(WebRequest.Method.PUT, WebRequest.Type.Profile_Information);
                    // The body is the current balances as produced by ToJson.
                    request.json = Instance.ToJson();

                    request.onSucceed += delegate
                    {
                        Debug.Log("[Bank] Synchronized. (UploadOnly)");

                        TriggerEvent(EventType.Upload_Success);
                        TriggerEvent(EventType.Validate);
                    };
                    request.onError += delegate
                    {
                        Debug.Log("[Bank] Synchronize Error. (UploadOnly)");

                        TriggerEvent(EventType.Upload_Error);
                    };

                    break;
                case SyncDirection.DownloadOnly:
                    request = WebRequest.Create(WebRequest.Method.GET, WebRequest.Type.Profile_Information);

                    request.onSucceed += delegate
                    {
                        Debug.Log("[Bank] Synchronized. (DownloadOnly)");

                        // The response body is parsed and applied with FromJsonOverwrite, so the
                        // server's values replace the local ones before Download_Success and
                        // Validate fire.
                        var node = JSON.Parse(request.response);
                        Instance.FromJsonOverwrite(node);

                        TriggerEvent(EventType.Download_Success);
                        TriggerEvent(EventType.Validate);
                    };
                    request.onError += delegate
                    {
                        Debug.Log("[Bank] Synchronize Error. (DownloadOnly)");

                        TriggerEvent(EventType.Download_Error);
                    };

                    break;

                default:
                    break;
            }

            // Creates the loading box on the screen-space camera canvas when the request starts.
            // loadingBox is captured by the closures so that onCompleted can remove it.
            request.onBegan += delegate
            {
                Transform child = canvas.transform.AddChild(Resources.Load("Layouts/Common/loadingBox")); // 로딩박스 생성및 데이터 주입
                loadingBox = child.gameObject.AddComponent<LoadingBox>();
                loadingBox.SetProcess(Localization.Get("Connection.Request"));
                loadingBox.SetMessage(string.Empty);
            };

            // Shows a confirm popup containing the request's error text; confirming calls Retry on
            // this same request object.
            request.onError += delegate
            {
                Transform child = canvas.transform.AddChild(Resources.Load("Layouts/Common/popupBox"));
                PopupBox popupBox = child.gameObject.AddComponent<PopupBox>();
                popupBox.type = PopupBox.Type.Confirm;
                popupBox.Initialize(); // Note: You should call Initialize to update elements after type changed.
                popupBox.confirm.onClick.AddListener(delegate
                {
                    request.Retry();
                });

                popupBox.SetSubject(Localization.Get("Connection.Error.Subject"));
                popupBox.SetMessage(string.Format(Localization.Get("Connection.Error.Message"), request.error));
            };

            // Relies on onBegan having run first and assigned loadingBox.
            request.onCompleted += delegate
            {
                loadingBox.Eliminate();
            };

            WebClient.Send(request); // 보낸다.
        }

        /// <summary>
        /// Editor context-menu shortcut that deposits 100000 TrianglePoint through the usual logged
        /// Deposit path.
        /// </summary>
        [ContextMenu("GiveMe100K")]
        public void GiveMe100K()
        {
            Deposit(Currency.TrianglePoint, 100000);
        }

        [ContextMenu("GiveMe100M")]
        public void GiveMe100M()
        {
            Deposit(Currency.TrianglePoint, 100000000);
        }
    }
}
