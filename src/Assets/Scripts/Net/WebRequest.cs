/*
 * Runs one HTTP call or one local PlayerPrefs read or write per GameObject, and reports the
 * outcome through Action callbacks and public fields. Create builds the object under WebClient's
 * instance and presets method and type. The caller then sets json and the callbacks and calls
 * Begin, which starts Stream. Stream marks the request Accepted, hands off to GET, POST or PUT by
 * method, and fires onCompleted once that coroutine finishes. Each handler either answers some
 * types straight from PlayerPrefs or builds a URL on WebClient.Subdomain and waits in HttpRequest,
 * which sets statusCode along with response or error.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Oblarel.Triangle.Net
{
    public class WebRequest : MonoBehaviour
    {
        public enum Method
        {
            GET,
            POST,
            PUT,
            DELETE,
        }

        /// <summary>
        /// Moves from Continue, set by Create, to Accepted when Stream starts, then to OK or Error
        /// when a handler finishes; types that a handler has no case for stay at Accepted.
        /// </summary>
        public enum StatusCode
        {
            Continue,
            Accepted,
            OK,
            Error,
        }

        /// <summary>
        /// Selects the endpoint and, for some values, a PlayerPrefs key; each of GET, POST and PUT
        /// covers only some of these values and ends without a result for the rest.
        /// </summary>
        public enum Type
        {
            None = -1,
            Achievement_Overview,
            Achievement_Scores,
            Achievement_Statuses,
            Leaderboard_TimeAttack_Top_All,
            Leaderboard_TimeAttack_Top_Weekly,
            Leaderboard_TimeAttack_Top_Daily,
            Leaderboard_TimeAttack_Nearby_All,
            Leaderboard_TimeAttack_Nearby_Weekly,
            Leaderboard_TimeAttack_Nearby_Daily,
            Leaderboard_TimeAttack_Self_All,
            Profile_Information,
            Profile_Username,
            Toolbox,
            PII,
            Level_Database,
            History,
        }

        private Dictionary<string, IEnumerator> _routines;

        public StatusCode statusCode;
        public Method method;
        public Type type;

        /// <summary>
        /// Body for POST and PUT; PUT encodes it as UTF-8, so it must be non-null there, because
        /// Encoding.GetBytes throws on a null string.
        /// </summary>
        public string json;
        /// <summary>
        /// Set on OK, either to the HTTP body text or to the stored PlayerPrefs string;
        /// PlayerPrefs.GetString returns an empty string when the key was never written.
        /// </summary>
        public string response;

        public string error;

        public System.Action onSucceed;
        public System.Action onError;
        public System.Action onBegan;
        public System.Action onCompleted;
        public System.Action onClosed;

        /// <summary>
        /// Drops every callback so subscribers' closures are no longer referenced once the object
        /// is gone, whether it was destroyed through Close or by any other Destroy.
        /// </summary>
        void OnDestroy()
        {
            onSucceed = null;
            onError = null;
            onBegan = null;
            onCompleted = null;
            onClosed = null;
        }

        void Awake()
        {
            this._routines = new Dictionary<string, IEnumerator>();
        }

        /// <summary>
        /// Passing false for worldPositionStays keeps every request object grouped under
        /// WebClient's transform; the name shows method and type, e.g. "WebRequest (POST, PII)", in
        /// the hierarchy.
        /// </summary>
        public static WebRequest Create(Method method, Type type)
        {
            GameObject go = new GameObject();
            go.name = string.Format("WebRequest ({0}, {1})", method, type);
            go.transform.SetParent(WebClient.Instance.transform, false);

            WebRequest request = go.AddComponent<WebRequest>();
            {
                request.statusCode = StatusCode.Continue;
                request.method = method;
                request.type = type;
            }

            return request;
        }

        /// <summary>
        /// StartCoroutine runs Stream at once up to its first real wait, so for types served from
        /// PlayerPrefs, onSucceed fires before onBegan is invoked here.
        /// </summary>
        [ContextMenu("Begin")]
        public void Begin()
        {
            StartCoroutine(Stream());
            if (onBegan != null)
            {
                onBegan();
            }
        }

        /// <summary>
        /// Starts a fresh Stream on the same object with the same method, type and json; statusCode
        /// goes back to Accepted and the callbacks can fire again.
        /// </summary>
        [ContextMenu("Retry")]
        public void Retry()
        {
            this.Begin();
        }

        IEnumerator Stream()
        {
            this.statusCode = StatusCode.Accepted;

            // DELETE has no branch here, so such a request goes straight to onCompleted with
            // statusCode still Accepted.
            switch (this.method)
            {
                case Method.GET:
                    yield return StartCoroutine(GET(this.type));
                    break;

                case Method.POST:
                    yield return StartCoroutine(POST(this.type, this.json));
                    break;

                case Method.PUT:
                    yield return StartCoroutine(PUT(this.type, this.json));
                    break;
            }

            // Runs after the handler coroutine is done, for success, error and unhandled types
            // alike, and so after any onSucceed or onError.
            if (onCompleted != null)
            {
                onCompleted();
            }
        }

        [ContextMenu("Abort")]
        public void Abort()
        {

        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so onClosed still runs here; OnDestroy
        /// clears the callbacks afterwards.
        /// </summary>
        [ContextMenu("Close")]
        public void Close()
        {
            Destroy(gameObject);
            if (onClosed != null)
            {
                onClosed();
            }
        }

        IEnumerator GET(Type type)
        {
            // Each case appends a path to the shared base URL and breaks out to the WWW call
            // below; cases that read PlayerPrefs instead report OK and leave with yield break
            // without touching the network.
            string url = WebClient.Subdomain;

            switch (type)
            {
                case Type.Achievement_Overview:
                    url += "api/achievements";
                    break;
                // Same device URL as Profile_Information, with WebClient's id in the path and its
                // token in the query string.
                case Type.Achievement_Scores:
                    url += string.Format("api/devices/{0}?token={1}", WebClient.UniqueId, WebClient.Token);
                    break;
                case Type.Achievement_Statuses:
                    this.statusCode = StatusCode.OK;
                    // Reads back what a POST of the same type wrote under this key; GET and POST
                    // share each key, so a POST of Toolbox followed by a GET of Toolbox puts the
                    // posted json into response.
                    this.response = PlayerPrefs.GetString("Achievements.Statuses");

                    if (onSucceed != null)
                    {
                        onSucceed();
                    }

                    yield break;

                case Type.Leaderboard_TimeAttack_Top_All:
                    url += "api/leaderboard/top/all/50";
                    break;
                case Type.Leaderboard_TimeAttack_Top_Weekly:
                    url += "api/leaderboard/top/weekly/50";
                    break;
                case Type.Leaderboard_TimeAttack_Top_Daily:
                    url += "api/leaderboard/top/daily/50";
                    break;

                case Type.Leaderboard_TimeAttack_Nearby_All:
                    url += string.Format("api/leaderboard/{0}/nearby/all/20", WebClient.UniqueId);
                    break;
                case Type.Leaderboard_TimeAttack_Nearby_Weekly:
                    url += string.Format("api/leaderboard/{0}/nearby/weekly/20", WebClient.UniqueId);
                    break;
                case Type.Leaderboard_TimeAttack_Nearby_Daily:
                    url += string.Format("api/leaderboard/{0}/nearby/daily/20", WebClient.UniqueId);
                    break;

                case Type.Leaderboard_TimeAttack_Self_All:
                    url += string.Format("api/leaderboard/{0}/rank/all", WebClient.UniqueId);
                    break;

                case Type.Profile_Information:
                    url += string.Format("api/devices/{0}?token={1}", WebClient.UniqueId, WebClient.Token);
                    break;

                case Type.Toolbox:
                    this.statusCode = StatusCode.OK;
                    this.response = PlayerPrefs.GetString("Toolbox");

                    if (onSucceed != null)
                    {
                        onSucceed();
                    }

                    yield break;

                case Type.PII:
                    this.statusCode = StatusCode.OK;
                    this.response = PlayerPrefs.GetString("PII");

                    if (onSucceed != null)
                    {
                        onSucceed();
                    }

                    yield break;

                case Type.Level_Database:
                    this.statusCode = StatusCode.OK;
                    this.response = PlayerPrefs.GetString("LevelDb");

                    if (onSucceed != null)
                    {
                        onSucceed();
                    }

                    yield break;

                case Type.History:
                    this.statusCode = StatusCode.OK;
                    this.response = PlayerPrefs.GetString("History");

                    if (onSucceed != null)
                    {
                        onSucceed();
                    }

                    yield break;

                // None, Profile_Username and any other type without a case end here, and the
                // caller hears only onCompleted.
                default:
                    yield break;
            }

            {
                // new WWW(url) issues a GET, and the transfer runs while HttpRequest waits on it.
                WWW www = new WWW(url);
                yield return StartCoroutine(HttpRequest(www));
            }
        }

        /// <summary>
        /// Only Achievement_Scores goes over the network; each other handled type is saved to
        /// PlayerPrefs from json and reported OK at once.
        /// </summary>
        IEnumerator POST(Type type, string json)
        {
            string url = WebClient.Subdomain;

            switch (type)
            {
                case Type.Achievement_Scores:
                    url += string.Format("api/devices/{0}/achievement?token={1}", WebClient.UniqueId, WebClient.Token);
                    break;

                case Type.Achievement_Statuses:
                    this.statusCode = StatusCode.OK;
                    PlayerPrefs.SetString("Achievements.Statuses", json);

                    if (onSucceed != null)
                    {
                        onSucceed();
                    }

                    yield break;

                case Type.Toolbox:
                    this.statusCode = StatusCode.OK;
                    PlayerPrefs.SetString("Toolbox", json);

                    if (onSucceed != null)
                    {
                        onSucceed();
                    }

                    yield break;

                case Type.PII:
                    this.statusCode = StatusCode.OK;
                    PlayerPrefs.SetString("PII", json);

                    if (onSucceed != null)
                    {
                        onSucceed();
                    }

                    yield break;

                case Type.Level_Database:
                    this.statusCode = StatusCode.OK;
                    PlayerPrefs.SetString("LevelDb", json);

                    if (onSucceed != null)
                    {
                        onSucceed();
                    }

                    yield break;

                case Type.History:
                    this.statusCode = StatusCode.OK;
                    PlayerPrefs.SetString("History", json);

                    if (onSucceed != null)
                    {
                        onSucceed();
                    }

                    yield break;

                default:
                    yield break;
            }

            {
                // rawData stays null for any type without a form here; WWW sends a POST when it is
                // given body data.
                byte[] rawData = null;
                switch (type)
                {
                    case Type.Achievement_Scores:
                        // The server receives json as a form-urlencoded field named value, next to
                        // action=achievement_scores, not as a raw JSON body.
                        WWWForm form = new WWWForm();
                        form.AddField("action", "achievement_scores");
                        form.AddField("value", json);

                        rawData = form.data;

                        break;
                }

                WWW www = new WWW(url, rawData);
                yield return StartCoroutine(HttpRequest(www));
            }
        }

        /// <summary>
        /// WWW sends only GET or POST, so this request goes out as a POST with an
        /// X-HTTP-Method-Override header naming PUT; Profile_Information is the only type handled.
        /// </summary>
        IEnumerator PUT(Type type, string json)
        {
            string url = WebClient.Subdomain;

            switch (type)
            {
                case Type.Profile_Information:
                    url += string.Format("api/devices/{0}?token={1}", WebClient.UniqueId, WebClient.Token);
                    break;

                default:
                    yield break;
            }

            {
                // The JSON is sent as the raw UTF-8 body, and the Content-Type header declares it
                // as JSON.
                byte[] postData = System.Text.Encoding.UTF8.GetBytes(json);
                var headers = new Dictionary<string, string>();
                {
                    headers.Add("Content-Type", "application/json");
                    headers.Add("X-HTTP-Method-Override", "PUT");
                }

                WWW www = new WWW(url, postData, headers);
                yield return StartCoroutine(HttpRequest(www));
            }
        }

        /// <summary>
        /// Yielding the WWW suspends until the transfer ends; a null error means success and the
        /// body text becomes response, otherwise the message is logged and stored in error.
        /// </summary>
        IEnumerator HttpRequest(WWW www)
        {
            yield return www;

            if (www.error == null)
            {
                this.statusCode = StatusCode.OK;
                this.response = www.text;

                if (onSucceed != null)
                {
                    onSucceed();
                }
            }
            else
            {
                this.statusCode = StatusCode.Error;
                this.error = www.error;

                Debug.LogError(www.error);

                if (onError != null)
                {
                    onError();
                }
            }
            // Dispose runs after the callbacks, so they must read response or error rather than
            // the WWW object.
            www.Dispose();
        }
    }
}
